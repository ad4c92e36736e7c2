using UnityEngine;

namespace ELLEDEX.Audio
{
    //Works very similar to a LIFO that can be called out of order to decouple enabling order from what audio listener is used to
    //This allows for story driven moments that enable things like the loading screen to notify that a include a new audio listener
    //but not mess with what listener is currently being used.
    [RequireComponent(typeof(AudioListener))]
    [DisallowMultipleComponent]
    public class SetActiveAudioListener : MonoBehaviour
    {
        [SerializeField] private AudioListener          m_audioListener                 = null;

        /// <summary>
        /// The current listener and the one before it; only one level back is remembered.
        /// </summary>
        private static SetActiveAudioListener           s_activeAudioListener           = null;
        private static SetActiveAudioListener           s_lastActiveAudioListener       = null;
             
        private bool                                    m_bIsActiveAudioListener        = false;

        private void Awake()
        {
            if(m_audioListener == null)
            {
                m_audioListener = GetComponent<AudioListener>();
            }
        }

        /// <summary>
        /// The most recently enabled listener takes over and the previous one is disabled.
        /// </summary>
        private void OnEnable()
        {
            SetActive();
        }

        private void OnDisable()
        {
            SetInactive();
            // A disabled listener, the one just replaced included, must not be re-enabled as the fallback.
            if(s_lastActiveAudioListener == this)
            {
                s_lastActiveAudioListener = null;
            }
        }

        private void OnDestroy()
        {
            // A destroyed listener must not be re-enabled when the current one turns off.
            if(s_lastActiveAudioListener == this)
            {
                s_lastActiveAudioListener = null;
            }
        }

        public void SetActive()
        {
            if (m_bIsActiveAudioListener)
            {
                return;
            }

            m_bIsActiveAudioListener = true;
            SetActiveListener(this);
        }

        public void SetInactive()
        {
            if (!m_bIsActiveAudioListener)
            {
                return;
            }

            m_bIsActiveAudioListener = false;
            // Falls back to the previous listener, or to none when it was destroyed.
            SetActiveListener(s_lastActiveAudioListener);
        }

        private static void SetActiveListener(SetActiveAudioListener _audioListener)
        {
            if(s_activeAudioListener == _audioListener)
            {
                return;
            }
            // The replaced listener is no longer the active one, so disabling or destroying it
            // later takes nothing over.
            if (s_activeAudioListener != null)
            {
                s_activeAudioListener.m_audioListener.enabled = false;
                s_activeAudioListener.m_bIsActiveAudioListener = false;
            }

            // The listener being replaced becomes the fallback; one going inactive is cleared again
            // in its OnDisable.
            s_lastActiveAudioListener = s_activeAudioListener;
            s_activeAudioListener = _audioListener;

            if(s_activeAudioListener != null)
            {
                s_activeAudioListener.m_audioListener.enabled = true;
                s_activeAudioListener.m_bIsActiveAudioListener = true;
            }
        }
    }
}
