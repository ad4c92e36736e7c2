/*
 * Builds the audio scene that the game code expects and gives callers helpers to drive it. Every
 * object that Add creates hangs under one root. That root is inactive while the constructor adds
 * components and sets their fields through StandIn.SetField, and it is switched on only as the
 * last step. The mixer gets five groups, each with an exposed "<name>_Volume" parameter, and three
 * snapshots that are also written into AudioConstants. The AudioManager is wired to those groups,
 * to the constants and to an AudioGroupManager holding a playlist player prefab. The static
 * helpers build clips, clip data, playlists and zone groups. Run advances time in fixed frames,
 * and Dispose unloads the scene and clears the static pause state.
 */
using System.Collections.Generic;
using ELLEDEX.GameState;
using LB_Utility.Unity;
using UnityEngine;
using UnityEngine.Audio;

namespace ELLEDEX.Audio.Example
{
    /// <summary>
    /// Plays Unity's part: builds the scene the audio code expects, as Unity would from the scene
    /// file, through the stand-in in stubs/. Awake runs once the whole scene is filled in.
    /// </summary>
    public class AudioScene : System.IDisposable
    {
        /// <summary>
        /// One frame lasts 1/30 s. Run always steps whole frames of this length.
        /// </summary>
        public const float c_fFrameTime = 1.0F / 30.0F;

        public AudioMixer m_mixer = new AudioMixer { name = "Mixer" };
        public AudioMixerGroup m_masterGroup;
        public AudioMixerGroup m_musicGroup;
        public AudioMixerGroup m_sfxGroup;
        public AudioMixerGroup m_ambienceGroup;
        public AudioMixerGroup m_uiGroup;
        public AudioMixerSnapshot m_defaultSnapshot;
        public AudioMixerSnapshot m_pausedSnapshot;
        public AudioMixerSnapshot m_loadingScreenSnapshot;
        /// <summary>
        /// Its three snapshot fields are filled in by the constructor. The AudioManager then
        /// receives it as m_audioConstants.
        /// </summary>
        public AudioConstants m_audioConstants = ScriptableObject.CreateInstance<AudioConstants>();
        public AudioManager m_audioManager;
        public GameplaySFXHelper m_sfxHelper;
        public UIAudio m_uiAudio;
        public SetActiveAudioListener m_listener;
        /// <summary>
        /// This is the parent of every object that Add creates. It is kept inactive until the
        /// constructor has finished wiring.
        /// </summary>
        private GameObject m_root = new GameObject("Scene");

        public AudioScene(bool _bDebug = false)
        {
            // This must come before any Add, and SetActive(true) must stay the last step.
            // Otherwise components could run before their fields are set.
            m_root.SetActive(false);
            // These are starting volumes in dB, registered as "Master_Volume", "Music_Volume" and
            // so on. Program prints "Music_Volume", which starts at -6.0.
            m_masterGroup = AddMixerGroup("Master", -1.0F);
            m_musicGroup = AddMixerGroup("Music", -6.0F);
            m_sfxGroup = AddMixerGroup("SFX", -3.0F);
            m_ambienceGroup = AddMixerGroup("Ambience", -10.0F);
            m_uiGroup = AddMixerGroup("UI", -4.0F);
            m_defaultSnapshot = m_mixer.StandInAddSnapshot("Default");
            m_pausedSnapshot = m_mixer.StandInAddSnapshot("Paused");
            m_loadingScreenSnapshot = m_mixer.StandInAddSnapshot("LoadingScreen");
            StandIn.SetField(m_audioConstants, "m_defaultSnapshot", m_defaultSnapshot);
            StandIn.SetField(m_audioConstants, "m_gamePausedSnapshot", m_pausedSnapshot);
            StandIn.SetField(m_audioConstants, "m_loadingScreenSnapshot", m_loadingScreenSnapshot);

            // The prefab carries two AudioSource components on one object, set as m_audioSourceA
            // and m_audioSourceB. It is made with CreatePrefab, not Add, so it is not under the
            // root.
            AudioPlaylistPlayer playerPrefab = StandIn.CreatePrefab("AudioPlaylistPlayer").AddComponent<AudioPlaylistPlayer>();
            StandIn.SetField(playerPrefab, "m_audioSourceA", playerPrefab.gameObject.AddComponent<AudioSource>());
            StandIn.SetField(playerPrefab, "m_audioSourceB", playerPrefab.gameObject.AddComponent<AudioSource>());
            AudioGroupManager audioGroupManager = Add<AudioGroupManager>("AudioGroupManager");
            StandIn.SetField(audioGroupManager, "p_player", playerPrefab);

            m_audioManager = Add<AudioManager>("AudioManager");
            StandIn.SetField(m_audioManager, "m_masterMixerGroup", m_masterGroup);
            StandIn.SetField(m_audioManager, "m_musicMasterMixerGroup", m_musicGroup);
            StandIn.SetField(m_audioManager, "m_sfxMasterMixerGroup", m_sfxGroup);
            StandIn.SetField(m_audioManager, "m_ambienceMasterMixerGroup", m_ambienceGroup);
            StandIn.SetField(m_audioManager, "m_uiMasterMixerGroup", m_uiGroup);
            StandIn.SetField(m_audioManager, "m_audioConstants", m_audioConstants);
            StandIn.SetField(m_audioManager, "m_audioGroupManager", audioGroupManager);
            // OrderedInitializer calls OrderedAwake and OrderedStart on each listed entry in turn.
            // The AudioManager is its only entry.
            StandIn.SetField(Add<OrderedInitializer>("OrderedInitializer"), "m_liInitializables", new List<MonoBehaviour> { m_audioManager });

            m_sfxHelper = Add<GameplaySFXHelper>("GameplaySFXHelper");
            // Each helper gets its own prefab from a separate call. Pools are looked up by prefab,
            // so the gameplay and UI sources never share a pool.
            StandIn.SetField(m_sfxHelper, "p_autoRecycleAudioSource", CreateAutoRecycleAudioSourcePrefab());
            StandIn.SetField(m_sfxHelper, "m_bDebug", _bDebug);
            m_uiAudio = Add<UIAudio>("UIAudio");
            StandIn.SetField(m_uiAudio, "p_autoRecycleAudioSource", CreateAutoRecycleAudioSourcePrefab());
            StandIn.SetField(m_uiAudio, "m_bDebug", _bDebug);

            m_listener = AddListener("Listener");
            m_root.SetActive(true);
        }

        public void Dispose()
        {
            StandIn.UnloadScene();
            // The pause flag is static, so it outlives the scene. Clearing it here also puts
            // Time.timeScale back to 1 before the next scene is built.
            GameStateManager.SetGamePaused(false);
        }

        /// <summary>
        /// Steps frames while the elapsed time is below the target, so a partial frame rounds up.
        /// For example, Run(0.05F) steps at 0 and at 0.033, then stops at 0.067, which is two
        /// frames. A zero or negative time steps nothing.
        /// </summary>
        public static void Run(float _fSeconds)
        {
            for (float fTime = 0.0F; fTime < _fSeconds; fTime += c_fFrameTime)
            {
                StandIn.StepFrame(c_fFrameTime);
            }
        }

        /// <summary>
        /// The new object is parented under the root. During the constructor it therefore stays
        /// inactive until the root is switched on.
        /// </summary>
        public T Add<T>(string _strName) where T : Component
        {
            GameObject go = new GameObject(_strName);
            go.transform.SetParent(m_root.transform);
            return go.AddComponent<T>();
        }

        public SetActiveAudioListener AddListener(string _strName)
        {
            // Puts an AudioListener and a SetActiveAudioListener on the same object.
            return Add<AudioListener>(_strName).gameObject.AddComponent<SetActiveAudioListener>();
        }

        public static AudioClip CreateClip(string _strName, float _fSeconds)
        {
            // Makes a mono clip at 1000 samples per second, so its length is the seconds cut to
            // whole milliseconds. For example, 0.5 s gives 500 samples, and 0.0004 s gives 0
            // samples.
            return AudioClip.Create(_strName, (int)(_fSeconds * 1000), 1, 1000, false);
        }

        public static AudioClipData CreateClipData(AudioClip _clip, AudioMixerGroup _mixerGroup)
        {
            // Only the clip and the mixer group are set; every other setting keeps its default.
            AudioClipData clipData = new AudioClipData { m_audioClip = _clip };
            clipData.m_settings.m_audioMixerGroup = _mixerGroup;
            return clipData;
        }

        public static AudioPlaylist.ClipData CreatePlaylistClip(AudioClip _clip, float _fVolume, float _fCrossfadeTime)
        {
            AudioPlaylist.ClipData clipData = new AudioPlaylist.ClipData();
            StandIn.SetField(clipData, "m_audioClip", _clip);
            StandIn.SetField(clipData, "m_fVolume", _fVolume);
            StandIn.SetField(clipData, "m_fCrossfadeTime", _fCrossfadeTime);
            return clipData;
        }

        public static AudioPlaylist CreatePlaylist(AudioPlaylist.ClipData _introClip, params AudioPlaylist.ClipData[] _clips)
        {
            AudioPlaylist playlist = ScriptableObject.CreateInstance<AudioPlaylist>();
            // A null intro becomes an empty ClipData, so the field is never null. The clips are
            // copied into a new list, so later edits to the array do not reach the playlist.
            StandIn.SetField(playlist, "m_introClip", _introClip ?? new AudioPlaylist.ClipData());
            StandIn.SetField(playlist, "m_liAudioClips", new List<AudioPlaylist.ClipData>(_clips));
            return playlist;
        }

        public static AudioZoneGroup CreateZoneGroup(string _strName, AudioMixerGroup _mixerGroup)
        {
            AudioZoneGroup group = ScriptableObject.CreateInstance<AudioZoneGroup>();
            group.m_strName = _strName;
            group.m_audioMixerGroup = _mixerGroup;
            return group;
        }

        private AudioMixerGroup AddMixerGroup(string _strName, float _fVolumeDb)
        {
            // The parameter is exposed before the group is created. The mixer's SetFloat returns
            // false for any name that was never exposed.
            m_mixer.StandInExposeParameter(_strName + "_Volume", _fVolumeDb);
            return m_mixer.StandInAddGroup(_strName);
        }

        private static AutoRecycleAudioSource CreateAutoRecycleAudioSourcePrefab()
        {
            GameObject go = StandIn.CreatePrefab("AutoRecycleAudioSource");
            AutoRecycleAudioSource autoRecycleAudioSource = go.AddComponent<AutoRecycleAudioSource>();
            // The AudioSource is added on the same object as the recycler and assigned to it.
            // Every pooled instance cloned from this prefab then carries both.
            autoRecycleAudioSource.AudioSource = go.AddComponent<AudioSource>();
            return autoRecycleAudioSource;
        }
    }
}
