/*
 * Holds mixer routing, volume, spatial blend and pitch for one clip, and applies them to an
 * AudioSource. The copy constructor, Copy and CopySettingsToAudioSource each move only these four
 * values. The randomized-pitch flag and range are neither copied nor applied by this class.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace ELLEDEX.Audio
{
    [System.Serializable]
    public class AudioClipSettings
    {
        public AudioClipSettings()
        {
        }

        public AudioClipSettings(AudioClipSettings _copyFrom)
        {
            Copy(_copyFrom);
        }

        public void Copy(AudioClipSettings _copyFrom)
        {
            // A null source leaves the current values unchanged; from the copy constructor those
            // are the field defaults, volume 1 and pitch 1.
            if (_copyFrom == null)
            {
                return;
            }

            m_audioMixerGroup = _copyFrom.m_audioMixerGroup;
            m_fVolume = _copyFrom.m_fVolume;
            m_fSpatialBlend = _copyFrom.m_fSpatialBlend;
            m_fPitch = _copyFrom.m_fPitch;
        }

        public void CopySettingsToAudioSource(AudioSource _audioSource)
        {
            _audioSource.outputAudioMixerGroup = m_audioMixerGroup;
            _audioSource.volume = m_fVolume;
            _audioSource.spatialBlend = m_fSpatialBlend;
            // Pitch is applied exactly as stored; randomized pitching plays no part here.
            _audioSource.pitch = m_fPitch;
        }

        public AudioMixerGroup m_audioMixerGroup;

        [Range(0.0F, 1.0F)]
        public float m_fVolume = 1.0F;

        [Range(0.0F, 1.0F)]
        public float m_fSpatialBlend;

        [Range(-3.0F, 3.0F)]
        public float m_fPitch = 1.0F;

        [Tooltip("If true, the randomized pitching of +- 15% is enabled.")]
        public bool m_bEnableRandomizedPitching = false;

        /// <summary>
        /// The default range of 0.85 to 1.15 is the ±15% the tooltip describes; editing the range
        /// does not change that tooltip text.
        /// </summary>
        public Vector2 m_v2RandomizedPitchingRange = new Vector2(0.85F, 1.15F);
    }
}
