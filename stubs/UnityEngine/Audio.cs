// Stand-in for the Unity engine: audio sources, clips and the listener. No sound is made; a
// source keeps its clip's play time, which StandIn.StepFrame advances in real time.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    public enum AudioSourceCurveType
    {
        CustomRolloff
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string _strName, int _iLengthSamples, int _iChannels, int _iFrequency, bool _bStream)
        {
            return new AudioClip { name = _strName, length = (float)_iLengthSamples / _iFrequency };
        }
    }

    public sealed class AudioListener : Behaviour
    {
        /// <summary>
        /// Holds every source that does not set ignoreListenerPause.
        /// </summary>
        public static bool pause;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioMixerGroup outputAudioMixerGroup;
        public float volume = 1.0F;
        public float pitch = 1.0F;
        public float spatialBlend;
        public bool loop;
        public bool ignoreListenerPause;
        public bool ignoreListenerVolume;
        public int priority = 128;
        public float dopplerLevel = 1.0F;
        public float reverbZoneMix = 1.0F;
        public float spread;
        public float minDistance = 1.0F;
        public float maxDistance = 500.0F;
        public AudioRolloffMode rolloffMode;

        [SerializeField] private AudioClip m_clip;
        [SerializeField] private AnimationCurve m_customRolloffCurve;
        private bool m_bPlaying;
        private bool m_bPaused;
        private float m_fTime;
        private readonly List<float> m_liOneShotTimesLeft = new List<float>();

        /// <summary>
        /// Another clip stops the one playing, as in Unity; one-shots go on.
        /// </summary>
        public AudioClip clip
        {
            get { return m_clip; }
            set
            {
                if (value != m_clip)
                {
                    m_bPlaying = false;
                    m_fTime = 0.0F;
                }
                m_clip = value;
            }
        }

        public bool isPlaying
        {
            get { return !m_bPaused && (m_bPlaying || m_liOneShotTimesLeft.Count > 0); }
        }

        /// <summary>
        /// Read-only in this stub; in Unity, time can also be set to seek within the clip.
        /// </summary>
        public float time
        {
            get { return m_fTime; }
        }

        /// <summary>
        /// Resumes a paused clip where it paused; otherwise plays the clip from its start.
        /// </summary>
        public void Play()
        {
            if (!m_bPaused || !m_bPlaying)
            {
                m_fTime = 0.0F;
            }
            m_bPaused = false;
            m_bPlaying = m_clip != null;
        }

        public void PlayOneShot(AudioClip _clip)
        {
            m_liOneShotTimesLeft.Add(_clip.length);
        }

        public void Pause()
        {
            m_bPaused = true;
        }

        public void Stop()
        {
            m_bPlaying = false;
            m_bPaused = false;
            m_fTime = 0.0F;
            m_liOneShotTimesLeft.Clear();
        }

        public void SetCustomCurve(AudioSourceCurveType _type, AnimationCurve _curve)
        {
            m_customRolloffCurve = _curve;
        }

        internal void Advance(float _fSeconds)
        {
            if (m_bPaused || (AudioListener.pause && !ignoreListenerPause))
            {
                return;
            }
            if (m_bPlaying)
            {
                // Play time advances by the real seconds alone and ignores pitch. In Unity, pitch
                // also changes the playback speed.
                m_fTime += _fSeconds;
                if (m_fTime >= m_clip.length)
                {
                    m_bPlaying = loop;
                    m_fTime = loop ? m_fTime % m_clip.length : 0.0F;
                }
            }
            for (int i = m_liOneShotTimesLeft.Count - 1; i >= 0; --i)
            {
                m_liOneShotTimesLeft[i] -= _fSeconds;
                if (m_liOneShotTimesLeft[i] <= 0.0F)
                {
                    m_liOneShotTimesLeft.RemoveAt(i);
                }
            }
        }
    }
}
