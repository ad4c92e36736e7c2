/*
 * Singleton that plays gameplay sound effects on AutoRecycleAudioSource objects spawned from a
 * pool, optionally at a position or under a parent. Each play overload first checks that a clip
 * and settings exist and that the same clip has not already started this frame. It then records
 * the clip, spawns a source and hands it the clip as a loop or a one-shot. The source removes its
 * clip from the set on its next Update, and when it finishes, its event makes the helper recycle
 * it. The pool is fetched in Start, so the play methods need Start to have run first.
 */
using LB_ObjectPooling.Unity;
using LB_Utility.Singletons;
using System.Collections.Generic;
using UnityEngine;

namespace ELLEDEX.Audio
{
    public class GameplaySFXHelper : MonoBehaviourSingleton<GameplaySFXHelper>
    {
        [SerializeField] private AutoRecycleAudioSource p_autoRecycleAudioSource    = null;
        [SerializeField] private bool m_bDebug                                      = false;
        /// <summary>
        /// When false, the same clip can be started any number of times within one frame.
        /// </summary>
        [SerializeField] private bool m_bCheckPlayedThisFrame                       = true;

        private UnityObjectPool m_sfxObjectPool;
        /// <summary>
        /// Holds clips that have started but not yet been cleared by their source. Entries only
        /// leave through TryRemoveFromFrameStartedClips; nothing here clears the set per frame.
        /// </summary>
        private HashSet<AudioClip> m_hashAudioClipsPlayedThisFrame = new HashSet<AudioClip>();

        private void Start()
        {
            m_sfxObjectPool = UnityObjectPooler.GetPool<AutoRecycleAudioSource>(p_autoRecycleAudioSource);
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        private static bool bValidateAudioData(AudioClip _audioClip, AudioClipSettings _settings)
        {
            return _audioClip != null && _settings != null;
        }

        internal void TryRemoveFromFrameStartedClips(AudioClip _clip)
        {
            // Removing a clip that is not in the set has no effect.
            m_hashAudioClipsPlayedThisFrame.Remove(_clip);
        }

        private AutoRecycleAudioSource SpawnAudioSource(Vector3 _v3Position, Quaternion _qRotation, Transform _tParent = null)
        {
            // Without a parent the object is spawned unparented at the position; with a parent it
            // is spawned under that transform.
            AutoRecycleAudioSource audioSource = (!_tParent) ?
                            m_sfxObjectPool.Spawn<AutoRecycleAudioSource>(_v3Position, _qRotation) :
                            m_sfxObjectPool.Spawn<AutoRecycleAudioSource>(_v3Position, _qRotation, _tParent);

            // Every spawn subscribes anew; the source clears its handlers after firing, so a
            // reused object is recycled only once per play.
            audioSource.OnAudioSourceFinishedPlaying += OnAudioSourceFinishedPlaying;
            return audioSource;
        }

        public AutoRecycleAudioSource PlayOneShot(
            AudioClipData   _audioClipData, 
            Audio3DSettings _audio3DSettings    = null,
            Object          _logContext         = null)
        {
            // Null clip data passes a null clip and null settings, which validation turns into a
            // null return. This overload plays at the world origin with no rotation.
            return PlayOneShot(_audioClipData?.m_audioClip, _audioClipData?.m_settings, Vector3.zero, Quaternion.identity, _audio3DSettings, _logContext);
        }

        public AutoRecycleAudioSource PlayOneShot(
            AudioClipData   _audioClipData, 
            Vector3         _v3Position, 
            Quaternion      _qRotation, 
            Audio3DSettings _audio3DSettings    = null,
            Object          _logContext         = null)
        {
            return PlayOneShot(_audioClipData?.m_audioClip, _audioClipData?.m_settings, _v3Position, _qRotation, _audio3DSettings, _logContext);
        }

        public AutoRecycleAudioSource PlayOneShot(
            AudioClip       _audioClip, 
            AudioClipSettings _settings,
            Vector3         _v3Position, 
            Quaternion      _qRotation,
            Audio3DSettings _audio3DSettings    = null,
            Object          _logContext         = null)
        {
            // A null clip or null settings returns null without spawning, so callers must handle a
            // null result.
            if(!bValidateAudioData(_audioClip, _settings))
            {
                return null;
            }
            // A clip already started this frame is refused. For example, two hits in one frame
            // using the same clip play it only once.
            if (!bIsAllowedDuringFrame(_audioClip))
            {
                return null;
            }
            // The clip is recorded before spawning, so any further request for it in the same
            // frame is refused.
            m_hashAudioClipsPlayedThisFrame.Add(_audioClip);
            AutoRecycleAudioSource audioSource = SpawnAudioSource(_v3Position, _qRotation);
            audioSource.PlayOneShot(_audioClip, _settings, _audio3DSettings);
            if (m_bDebug)
            {
                Log("Gameplay SFX PlayOneShot " + _audioClip.name, _logContext);
            }
            return audioSource;
        }

        public AutoRecycleAudioSource PlayOneShot(
            AudioClip       _audioClip,
            AudioClipSettings _settings, 
            Vector3         _v3Position,
            Quaternion      _qRotation,
            Transform       _tParent, 
            Audio3DSettings _audio3DSettings    = null,
            Object          _logContext         = null)
        {
            if (!bValidateAudioData(_audioClip, _settings))
            {
                return null;
            }
            if (!bIsAllowedDuringFrame(_audioClip))
            {
                return null;
            }
            m_hashAudioClipsPlayedThisFrame.Add(_audioClip);
            AutoRecycleAudioSource audioSource = SpawnAudioSource(_v3Position, _qRotation, _tParent);
            audioSource.PlayOneShot(_audioClip, _settings, _audio3DSettings);
            if (m_bDebug)
            {
                Log("Gameplay SFX PlayOneShot " + _audioClip.name, _logContext);
            }
            return audioSource;
        }

        public AutoRecycleAudioSource PlayLoop(
            AudioClipData   _audioClipData, 
            Vector3         _v3Position, 
            Quaternion      _qRotation,
            Audio3DSettings _audio3Dsettings    = null,
            Object          _logContext         = null)
        {
            return PlayLoop(_audioClipData?.m_audioClip, _audioClipData?.m_settings, _v3Position, _qRotation, _audio3Dsettings, _logContext);
        }

        public AutoRecycleAudioSource PlayLoop(
            AudioClipData   _audioClipData, 
            Vector3         _v3Position,
            Quaternion      _qRotation,
            Transform       _tParent,
            Audio3DSettings _audio3Dsettings    = null,
            Object          _logContext         = null)
        {
            // Unpacks the clip data and forwards it to the parented overload.
            return PlayLoop(_audioClipData?.m_audioClip, _audioClipData?.m_settings, _v3Position, _qRotation, _tParent, _audio3Dsettings, _logContext);
        }

        public AutoRecycleAudioSource PlayLoop(
            AudioClip       _audioClip, 
            AudioClipSettings _settings, 
            Vector3         _v3Position,
            Quaternion      _qRotation,
            Audio3DSettings _audio3DSettings    = null,
            Object          _logContext         = null)
        {
            if (!bValidateAudioData(_audioClip, _settings))
            {
                return null;
            }
            if (!bIsAllowedDuringFrame(_audioClip))
            {
                return null;
            }
            m_hashAudioClipsPlayedThisFrame.Add(_audioClip);
            AutoRecycleAudioSource audioSource = SpawnAudioSource(_v3Position, _qRotation);
            audioSource.PlayLoop(_audioClip, _settings, _audio3DSettings);
            if (m_bDebug)
            {
                Log("Gameplay SFX PlayLoop " + _audioClip.name, _logContext);
            }
            return audioSource;
        }

        public AutoRecycleAudioSource PlayLoop(
            AudioClip       _audioClip,
            AudioClipSettings _settings, 
            Vector3         _v3Position,
            Quaternion      _qRotation,
            Transform       _tParent, 
            Audio3DSettings _audio3Dsettings    = null,
            Object          _logContext         = null)
        {
            if (!bValidateAudioData(_audioClip, _settings))
            {
                return null;
            }
            if (!bIsAllowedDuringFrame(_audioClip))
            {
                return null;
            }
            m_hashAudioClipsPlayedThisFrame.Add(_audioClip);
            AutoRecycleAudioSource audioSource = SpawnAudioSource(_v3Position, _qRotation, _tParent);
            audioSource.PlayLoop(_audioClip, _settings, _audio3Dsettings);
            if (m_bDebug)
            {
                Log("Gameplay SFX PlayLoop " + _audioClip.name, _logContext);
            }
            return audioSource;
        }

        /// <summary>
        /// Ends the loop through StopPlaying, which fires the finished event and so sends the
        /// object back to the pool.
        /// </summary>
        public void StopLoop(AutoRecycleAudioSource _audioSource, Object _logContext = null)
        {
            if (m_bDebug)
            {
                Log($"Gameplay SFX StopLoop {_audioSource}", _logContext);
            }
            _audioSource.StopPlaying();
        }

        private void OnAudioSourceFinishedPlaying(AutoRecycleAudioSource _autoRecycleAudioSource)
        {
            // Returns the finished source to the pool it was spawned from.
            m_sfxObjectPool.Recycle(_autoRecycleAudioSource, 0f);
        }

        private static void Log(object _message, Object _context)
        {
            Debug.Log(_message, _context);
        }

        /// <summary>
        /// Returns true when checking is off or the clip is not in the set. The refusal is only
        /// logged in debug mode.
        /// </summary>
        private bool bIsAllowedDuringFrame(AudioClip _audioClip)
        {
            if(!m_bCheckPlayedThisFrame)
            {
                return true;
            }
            if (m_hashAudioClipsPlayedThisFrame.Contains(_audioClip))
            {
                if (m_bDebug)
                {
                    Debug.Log($"Audio clip {_audioClip} could not be played as it was already played once this frame!");
                }
                return false;
            }
            return true;
        }
    }
}
