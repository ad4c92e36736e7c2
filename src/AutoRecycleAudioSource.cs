/*
 * Wraps one pooled AudioSource and plays a clip on it, either as a loop or as a one-shot. It fires
 * OnAudioSourceFinishedPlaying once, when the clip ends or when StopPlaying is called. Update
 * detects the end of a clip by polling isPlaying, but not while the game is paused or the window
 * lacks focus. After each play, its first Update, stop or disable removes the clip from
 * GameplaySFXHelper's started-clip set, so that clip can be played again.
 */
using UnityEngine;

namespace ELLEDEX.Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class AutoRecycleAudioSource : MonoBehaviour
    {
        [SerializeField] private AudioSource m_audioSource;
        public AudioSource AudioSource
        {
            get { return m_audioSource; }
            set { m_audioSource = value; }
        }

        private bool m_bStartedPlaying;
        public bool bStartedPlaying
        {
            get { return m_bStartedPlaying; }
        }
        /// <summary>
        /// Makes the removal from the started-clip set run once per play; PlayLoop and PlayOneShot
        /// reset it.
        /// </summary>
        private bool m_bRemovedFromStartedThisFrame;

        public delegate void FinishedPlayingEvent(AutoRecycleAudioSource _autoRecycleAudioSource);
        public event FinishedPlayingEvent OnAudioSourceFinishedPlaying;

        private void OnDisable()
        {
            // A source disabled before its first Update still frees its clip from the started-clip
            // set.
            TryRemoveFromFrameStartedClips();
        }

        private void TryRemoveFromFrameStartedClips()
        {
            if (GameplaySFXHelper.Instance == null)
            {
                return;
            }
            if(!m_bRemovedFromStartedThisFrame)
            {
                GameplaySFXHelper.Instance.TryRemoveFromFrameStartedClips(m_audioSource.clip);
                m_bRemovedFromStartedThisFrame = true;
            }
        } 

        private void Update()
        {
            if(!m_bStartedPlaying)
            {
                // We dont need to do anything regarding audio
                return;
            }

            TryRemoveFromFrameStartedClips();

            // A source that is not playing only counts as finished while the game is unpaused and
            // the application has focus, so a pause or an unfocused window does not end a clip.
            if (!m_audioSource.isPlaying && !GameState.GameStateManager.bGamePaused && Application.isFocused)
            {
                // We believe that the clip has finished playing on its own
                StopPlaying();
            }
        }

        public void PlayLoop(AudioClip _audioClip, AudioClipSettings _settings, Audio3DSettings _audio3DSettings = null)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogWarning($"There was an attempt to play loop sfx {_audioClip} with a disabled auto recycle audio source. Aborting.", this);
                return;
            }
            _settings.CopySettingsToAudioSource(m_audioSource);
            if (_settings.m_bEnableRandomizedPitching)
            {
                // Scales the pitch just set from the settings by a random factor. For example,
                // pitch 1 with a range of 0.9..1.1 gives any value between those two.
                m_audioSource.pitch *= Random.Range(_settings.m_v2RandomizedPitchingRange.x, _settings.m_v2RandomizedPitchingRange.y);
            }
            Apply3DSettings(_audio3DSettings);

            // A looping clip keeps isPlaying true, so it only ends through StopPlaying.
            m_audioSource.loop = true;
            m_audioSource.clip = _audioClip;
            m_audioSource.Play();
            m_bRemovedFromStartedThisFrame = false;
            m_bStartedPlaying = true;
        }

        public void PlayOneShot(AudioClip _audioClip, AudioClipSettings _settings, Audio3DSettings _audio3DSettings = null)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogWarning($"There was an attempt to play one shot sfx {_audioClip} with a disabled auto recycle audio source. Aborting.", this);
                return;
            }
            _settings.CopySettingsToAudioSource(m_audioSource);
            if (_settings.m_bEnableRandomizedPitching)
            {
                m_audioSource.pitch *= Random.Range(_settings.m_v2RandomizedPitchingRange.x, _settings.m_v2RandomizedPitchingRange.y);
            }
            Apply3DSettings(_audio3DSettings);

            m_audioSource.loop = false;
            m_audioSource.clip = _audioClip;
            // The clip is also assigned to the source so that StopPlaying and the started-clip
            // removal can find it. PlayOneShot itself plays the clip passed in.
            m_audioSource.PlayOneShot(_audioClip);
            m_bRemovedFromStartedThisFrame = false;
            m_bStartedPlaying = true;
        }

        public void Apply3DSettings(Audio3DSettings _settings)
        {
            if (_settings == null)
            {
                // Without 3D settings the source is reset to its defaults, so values from an
                // earlier use of this pooled object do not carry over.
                Audio3DSettings.SetDefaultValues(ref m_audioSource);
                return;
            }
            _settings.SetSettings(ref m_audioSource);
        }

        public void StopPlaying()
        {
            TryRemoveFromFrameStartedClips();
            // Later calls do nothing, so listeners are told only once per play.
            if(!m_bStartedPlaying)
            {
                // We have already stopped
                return;
            }
            m_bStartedPlaying = false;
            m_audioSource.Stop();
            m_audioSource.clip = null;
            OnAudioSourceFinishedPlaying?.Invoke(this);
            // Every handler is dropped after the call, because each spawn subscribes again when
            // the object is reused.
            OnAudioSourceFinishedPlaying = null;
        }
    }
}
