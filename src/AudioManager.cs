/*
 * Singleton that owns global audio state: it caches mixer group volumes at startup, converts
 * between normalized volumes and decibels, and chooses the active mixer snapshot. Snapshot
 * requests form an ordered list. Adding one appends it and makes it active; removing the active
 * one falls back to the last remaining entry, or to the default snapshot when that is null.
 * Loading-screen fades and pause changes feed this list, through handlers subscribed in
 * OrderedAwake and OrderedStart and removed in OnDestroy. OrderedAwake must run before any volume
 * query, since it builds the cached volume dictionary.
 */
using System.Collections.Generic;
using LB_Utility;
using LB_Utility.Extensions;
using LB_Utility.Singletons;
using LB_Utility.Unity;
using ELLEDEX.GameState;
using ELLEDEX.LoadingScreenSystem;
using UnityEngine;
using UnityEngine.Audio;

namespace ELLEDEX.Audio
{
    public class AudioManager : MonoBehaviourSingleton<AudioManager>, IOrderedInitializable
    {
        public AudioConstants AudioConstants
        {
            get { return m_audioConstants; }
        }

        public AudioGroupManager AudioGroupManager
        {
            get { return m_audioGroupManager; }
        }

        /// <summary>
        /// The events are static, so without removing the handlers they would keep calling into
        /// this destroyed object.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            LoadingScreen.OnFadeStarted -= OnLoadingScreenFadeStarted;
            LoadingScreen.OnFadeFinished -= OnLoadingScreenFadeFinished;
            GameStateManager.GamePauseStateChangedEvent -= OnGamePauseStateChanged;
        }

        public void OrderedAwake(OrderedInitializer.InitializationCallback _finishedCallback)
        {
            CreateInstance();

            // Records each master group's volume as the mixer holds it now, before any
            // SetNormalizedVolume call can change it.
            CacheDefaultMixerGroupVolumes();

            LoadingScreen.OnFadeStarted += OnLoadingScreenFadeStarted;
            LoadingScreen.OnFadeFinished += OnLoadingScreenFadeFinished;
            // A transition time of 0 switches at once. The loading snapshot set here is not added
            // to the trigger list, yet removal at fade finish still works, because it compares
            // against the active snapshot.
            SetActiveSnapshot(LoadingScreen.bLoadingScreenVisible ? m_audioConstants.LoadingScreenSnapshot : m_audioConstants.DefaultSnapshot, 0.0F);

            if (_finishedCallback != null)
            {
                _finishedCallback();
            }
        }

        public void OrderedStart(OrderedInitializer.InitializationCallback _finishedCallback)
        {
            GameStateManager.GamePauseStateChangedEvent += OnGamePauseStateChanged;

            if (_finishedCallback != null)
            {
                _finishedCallback();
            }
        }

        private void OnLoadingScreenFadeStarted(LoadingScreen.LoadingScreenState _eLoadingScreenState)
        {
            // Only a FadeToBlack start adds the loading snapshot, and not when s_bBlackTransition
            // is set.
            if (_eLoadingScreenState != LoadingScreen.LoadingScreenState.FadeToBlack || LoadingScreen.s_bBlackTransition)
            {
                return;
            }

            AddActiveAudioSnapshot(m_audioConstants.LoadingScreenSnapshot, m_audioConstants.fLoadingScreenSnapshotTransitionTime);
        }

        private void OnLoadingScreenFadeFinished(LoadingScreen.LoadingScreenState _eLoadingScreenState)
        {
            // The removal mirrors the add, happening at the end of the fade back to the screen, so
            // the loading snapshot lasts through the whole dark period.
            if (_eLoadingScreenState != LoadingScreen.LoadingScreenState.FadeToScreen || LoadingScreen.s_bBlackTransition)
            {
                return;
            }

            RemoveActiveAudioSnapshot(m_audioConstants.LoadingScreenSnapshot, m_audioConstants.fLoadingScreenSnapshotTransitionTime);
        }

        private void OnGamePauseStateChanged(bool _bPaused)
        {
            if (_bPaused)
            {
                AddActiveAudioSnapshot(m_audioConstants.GamePausedSnapshot, m_audioConstants.fGamePausedSnapshotTransitionTime);
            }
            else
            {
                RemoveActiveAudioSnapshot(m_audioConstants.GamePausedSnapshot, m_audioConstants.fGamePausedSnapshotTransitionTime);
            }
        }

        private void CacheDefaultMixerGroupVolumes()
        {
            m_dictDefaultMixerGroupDbVolumes = new Dictionary<AudioMixerGroup, float>();

            CacheDefaultMixerGroupVolume(m_masterMixerGroup);
            CacheDefaultMixerGroupVolume(m_musicMasterMixerGroup);
            CacheDefaultMixerGroupVolume(m_sfxMasterMixerGroup);
            CacheDefaultMixerGroupVolume(m_ambienceMasterMixerGroup);
            CacheDefaultMixerGroupVolume(m_uiMasterMixerGroup);
        }

        /// <summary>
        /// Ordered by add time and may hold duplicates; List.Remove drops only the first match, so
        /// a snapshot added twice must be removed twice.
        /// </summary>
        private List<AudioMixerSnapshot> m_liActiveSnapshotTriggers = new List<AudioMixerSnapshot>();
        public void AddActiveAudioSnapshot(AudioMixerSnapshot _snapshot)
        {
            AddActiveAudioSnapshot(_snapshot, m_audioConstants.fSnapshotTransitionTime);
        }

        public void AddActiveAudioSnapshot(AudioMixerSnapshot _snapshot, float _fTransitionTime)
        {
            m_liActiveSnapshotTriggers.Add(_snapshot);
            // The newest add always becomes active, even if older triggers are still in the list.
            SetActiveSnapshot(_snapshot, _fTransitionTime);
        }

        public void RemoveActiveAudioSnapshot(AudioMixerSnapshot _snapshot)
        {
            RemoveActiveAudioSnapshot(_snapshot, m_audioConstants.fSnapshotTransitionTime);
        }

        public void RemoveActiveAudioSnapshot(AudioMixerSnapshot _snapshot, float _fTransitionTime)
        {
            m_liActiveSnapshotTriggers.Remove(_snapshot);
            // Removing a snapshot that isn't active only drops it from the list; the current mix
            // stays.
            if (m_activeSnapshot == _snapshot)
            {
                // Falls back to the most recently added remaining trigger; a null here becomes the
                // default snapshot in SetActiveSnapshot.
                SetActiveSnapshot(m_liActiveSnapshotTriggers.GetLast(), _fTransitionTime);
            }
        }

        private void SetActiveSnapshot(AudioMixerSnapshot _snapshot, float _fTransitionTime)
        {
            // Asking for the snapshot already active does nothing, so no transition restarts.
            if (m_activeSnapshot == _snapshot)
            {
                return;
            }

            m_activeSnapshot = _snapshot;
            
            // The equality check runs before this substitution, so passing null while the default
            // is active transitions to the default again.
            if (m_activeSnapshot == null)
            {
                m_activeSnapshot = m_audioConstants.DefaultSnapshot;
            }

            if (m_activeSnapshot != null)
            {
                m_activeSnapshot.TransitionTo(_fTransitionTime);
            }
        }

        public float fGetDefaultVolumeLevelNormalized(AudioMixerGroup _mixerGroup, bool _bUseMasterVolumeRange)
        {
            // A group that was never cached reads as 0 dB.
            float fDb = fGetDefaultVolumeLevelDB(_mixerGroup);
            float fNormalized = fDbToNormalizedVolume(fDb, _bUseMasterVolumeRange);

            // Rounded to two decimals for display, e.g. 0.8372 becomes 0.84.
            return (float)System.Math.Round(fNormalized, 2);
        }

        public float fGetDefaultVolumeLevelDB(AudioMixerGroup _mixerGroup)
        {
            float fDb;
            // TryGetValue leaves 0 when the group is missing; the dictionary only exists after
            // OrderedAwake.
            m_dictDefaultMixerGroupDbVolumes.TryGetValue(_mixerGroup, out fDb);
            return fDb;
        }

        private void CacheDefaultMixerGroupVolume(AudioMixerGroup _mixerGroup)
        {
            float fDb = 0.0F;
            // The mixer must expose a parameter with this name; GetFloat's boolean result is not
            // checked.
            _mixerGroup.audioMixer.GetFloat(strGetAudioMixerVolumeVariableName(_mixerGroup), out fDb);
            m_dictDefaultMixerGroupDbVolumes[_mixerGroup] = fDb;
        }

        public void SetNormalizedVolume(AudioMixerGroup _mixerGroup, float _fRelativeVolume, bool _bUseMasterVolumeRange)
        {
            _mixerGroup.audioMixer.SetFloat(strGetAudioMixerVolumeVariableName(_mixerGroup), fNormalizedVolumeToDb(_fRelativeVolume, _bUseMasterVolumeRange));
        }

        private string strGetAudioMixerVolumeVariableName(AudioMixerGroup _mixerGroup)
        {
            // For a group named "Music" this gives "Music_Volume".
            return _mixerGroup.name + "_" + c_strAudioMixerGroupVolumeVariableSuffix;
        }

        private float fNormalizedVolumeToDb(float _fRelativeVolume, bool _bUseMasterVolumeRange)
        {
            Vector2 v2VolumeRange = _bUseMasterVolumeRange ? m_audioConstants.v2MasterMixerGroupVolumeRange : m_audioConstants.v2DefaultMixerGroupVolumeRange;
            // The 1/e exponent (about 0.368) lifts low values. For example, 0.5 becomes about
            // 0.775, which in the default -80..0 range gives about -18 dB. Mathf.Lerp clamps its
            // t, so inputs outside 0..1 end at the range ends.
            float fExponentialVolume = Mathf.Pow(_fRelativeVolume, 1.0F / c_fEulerFloat);
            float fDb = Mathf.Lerp(v2VolumeRange.x, v2VolumeRange.y, fExponentialVolume);
            return fDb;
        }

        /// <summary>
        /// Shorthand that always uses the default, non-master range.
        /// </summary>
        private float fDbToNormalizedVolume(float _fDb)
        {
            return fDbToNormalizedVolume(_fDb, false);
        }

        private float fDbToNormalizedVolume(float _fDb, bool _bUseMasterVolumeRange)
        {
            Vector2 v2VolumeRange = _bUseMasterVolumeRange ? m_audioConstants.v2MasterMixerGroupVolumeRange : m_audioConstants.v2DefaultMixerGroupVolumeRange;
            // Inverts the forward mapping by raising the fraction of the range to e: -18 dB in
            // -80..0 gives 62/80 = 0.775, and 0.775^e ≈ 0.5. There is no clamping here.
            return Mathf.Pow((_fDb - v2VolumeRange.x) / (v2VolumeRange.y - v2VolumeRange.x), c_fEulerFloat);
        }

        private const string c_strAudioMixerGroupVolumeVariableSuffix = "Volume";
        private const float c_fEulerFloat = System.MathF.E;

        [SerializeField]
        private AudioMixerGroup m_masterMixerGroup;
        [SerializeField]
        private AudioMixerGroup m_musicMasterMixerGroup;
        [SerializeField]
        private AudioMixerGroup m_sfxMasterMixerGroup;
        [SerializeField]
        private AudioMixerGroup m_ambienceMasterMixerGroup;
        [SerializeField]
        private AudioMixerGroup m_uiMasterMixerGroup;

        private Dictionary<AudioMixerGroup, float> m_dictDefaultMixerGroupDbVolumes;

        [SerializeField]
        private AudioConstants m_audioConstants;

        [SerializeField]
        private AudioGroupManager m_audioGroupManager;

        private AudioMixerSnapshot m_activeSnapshot = null;
    }
}
