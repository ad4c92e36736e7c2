/*
 * Offers static methods that play UI sounds on AutoRecycleAudioSource objects claimed from a local
 * pool, which Awake creates under this object's transform. Every claimed source ignores listener
 * pause and volume, so UI sounds keep playing while the game is paused. Each source recycles
 * itself into the pool when it finishes, through its finished event. There is no per-frame
 * duplicate check, and no 3D settings are passed.
 */
using UnityEngine;
using LB_ObjectPooling.Unity;

namespace ELLEDEX.Audio
{
    public class UIAudio : MonoBehaviour
    {
        [SerializeField] private AutoRecycleAudioSource p_autoRecycleAudioSource = null;
        [SerializeField] private bool                   m_bDebug = false;
        
        /// <summary>
        /// These are static, so the pool and debug flag of the instance that woke last serve every
        /// caller.
        /// </summary>
        private static LocalUnityObjectPool<AutoRecycleAudioSource> s_sfxObjectPool;
        private static bool s_bDebug = false;

        private void Awake()
        {
            s_sfxObjectPool = new LocalUnityObjectPool<AutoRecycleAudioSource>(p_autoRecycleAudioSource, transform);
            // Copies the inspector flag into the static flag that the static methods read.
            OnDebugValueChanged();
        }

        private void OnDebugValueChanged()
        {
            s_bDebug = m_bDebug;
        }

        public static AutoRecycleAudioSource PlayOneShot(AudioClipData _audioClipData)
        {
            // Null clip data becomes a null clip and null settings, and therefore a null return.
            return PlayOneShot(_audioClipData?.m_audioClip, _audioClipData?.m_settings);
        }

        public static AutoRecycleAudioSource PlayOneShot(AudioClip _audioClip, AudioClipSettings _settings)
        {
            // A missing clip or missing settings returns null without claiming anything from the
            // pool.
            if(!bValidateAudioData(_audioClip, _settings))
            {
                return null;
            }

            AutoRecycleAudioSource audioSource = SpawnAudioSource();
            // No 3D settings are given, so the source is reset to its default 3D values.
            audioSource.PlayOneShot(_audioClip, _settings);
            if(s_bDebug)
            {
                Log("UIAudio PlayOneShot " + _audioClip.name);
            }
            return audioSource;
        }

        public static AutoRecycleAudioSource PlayLoop(AudioClipData _audioClipData)
        {
            return PlayLoop(_audioClipData?.m_audioClip, _audioClipData?.m_settings);
        }

        public static AutoRecycleAudioSource PlayLoop(AudioClip _audioClip, AudioClipSettings _settings)
        {
            if (!bValidateAudioData(_audioClip, _settings))
            {
                return null;
            }

            AutoRecycleAudioSource audioSource = SpawnAudioSource();
            audioSource.PlayLoop(_audioClip, _settings);
            if (s_bDebug)
            {
                Log("UIAudio PlayLoop " + _audioClip.name);
            }
            return audioSource;
        }

        private static bool bValidateAudioData(AudioClip _audioClip, AudioClipSettings _settings)
        {
            return _audioClip != null && _settings != null;
        }

        private static AutoRecycleAudioSource SpawnAudioSource()
        {
            AutoRecycleAudioSource audioSource = s_sfxObjectPool.ClaimObject();
            audioSource.OnAudioSourceFinishedPlaying += OnAudioSourceFinishedPlaying;

            AudioSourceIgnoreListener(audioSource);

            // The claimed object is activated before it is returned, because
            // AutoRecycleAudioSource refuses to play while inactive.
            audioSource.gameObject.SetActive(true);
            return audioSource;
        }

        private static void OnAudioSourceFinishedPlaying(AutoRecycleAudioSource _autoRecycleAudioSource)
        {
            // Hands the finished source back to the local pool.
            s_sfxObjectPool.Recycle(_autoRecycleAudioSource);
        }
        private static void AudioSourceIgnoreListener(AutoRecycleAudioSource audioSource)
        {
            // Ignoring listener pause lets UI sounds play while the listener is paused, and
            // ignoring listener volume keeps them at their own level.
            audioSource.AudioSource.ignoreListenerPause = true;
            audioSource.AudioSource.ignoreListenerVolume = true;
        }

        private static void Log(object _message)
        {
            Debug.Log(_message);
        }
    }
}
