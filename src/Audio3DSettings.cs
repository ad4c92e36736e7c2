/*
 * Holds the 3D spatial sound parameters for an AudioSource and pushes them onto one. The static
 * SetDefaultValues resets a source to fixed defaults from the private constants. SetSettings
 * copies the serialized fields instead; those fields start at the same constants, so an untouched
 * instance produces the same result except for its curve choice. The rolloff is either logarithmic
 * or a custom falloff curve, depending on m_bUseCustomCurve. The source is passed by ref, but only
 * its properties are set.
 */
using UnityEngine;

namespace ELLEDEX.Audio
{
    [System.Serializable]
    public class Audio3DSettings
    {
        /// <summary>
        /// Static, so no settings instance is needed; it always forces Logarithmic rolloff, so a
        /// custom curve that was on the source stops being used.
        /// </summary>
        public static void SetDefaultValues(ref AudioSource r_audioSource)
        {
            // Default 3D Sound Settings
            r_audioSource.reverbZoneMix = s_fReverbZoneMix;
            r_audioSource.priority = s_iDefaultPriority;
            r_audioSource.dopplerLevel = s_fDefaultDopplerLevel;
            r_audioSource.spread = s_fDefaultSpread;
            r_audioSource.minDistance = s_fDefaultMinDistance;
            r_audioSource.maxDistance = s_fDefaultMaxDistance;
            r_audioSource.rolloffMode = AudioRolloffMode.Logarithmic;
        }

        public void SetSettings(ref AudioSource r_audioSource)
        {
            r_audioSource.dopplerLevel = m_fDopplerLevel;
            r_audioSource.spread = m_fSpread;
            r_audioSource.priority = m_iPriority;
            r_audioSource.reverbZoneMix = m_fReverbZoneMix;
            // The rolloff mode and curve are set before the distances, which are applied last.
            SetCurveMode(ref r_audioSource);
            r_audioSource.minDistance = m_fMinDistance;
            r_audioSource.maxDistance = m_fMaxDistance;
        }

        private void SetCurveMode(ref AudioSource r_audioSource)
        {
            // While m_bUseCustomCurve is false, m_fallOffCurve is ignored entirely.
            if (m_bUseCustomCurve)
            {
                r_audioSource.rolloffMode = AudioRolloffMode.Custom;
                // In Unity the custom rolloff curve's time axis is distance scaled to maxDistance,
                // so the default curve goes from full volume at the source to silence at
                // m_fMaxDistance.
                r_audioSource.SetCustomCurve(AudioSourceCurveType.CustomRolloff, m_fallOffCurve);
            }
            else
            {
                r_audioSource.rolloffMode = AudioRolloffMode.Logarithmic;
            }
        }

        /// <summary>
        /// Range only clamps in the Inspector; values assigned from code reach the AudioSource
        /// unclamped.
        /// </summary>
        [Range(0, 255)]
        [Tooltip("Lower value = higher priority")]
        public int m_iPriority = s_iDefaultPriority;

        [Range(0.0F, 5.0F)]
        public float m_fDopplerLevel = s_fDefaultDopplerLevel;

        [Range(0.0F, 1.1F)]
        public float m_fReverbZoneMix = s_fReverbZoneMix;

        [Range(0, 360)]
        public float m_fSpread = s_fDefaultSpread;

        [Range(0.0F, 100.0F)]
        public float m_fMinDistance = s_fDefaultMinDistance;

        /// <summary>
        /// Nothing here checks that m_fMinDistance stays below m_fMaxDistance.
        /// </summary>
        [Range(0.0F, 4000.0F)]
        public float m_fMaxDistance = s_fDefaultMaxDistance;

        // "Volume with distance" in Unity-speak.
        public AnimationCurve m_fallOffCurve = new AnimationCurve(new Keyframe(0.0F, 1.0F), new Keyframe(1.0F, 0.0F));

        public bool m_bUseCustomCurve = false;

        /// <summary>
        /// These constants feed both SetDefaultValues and the field initializers, so changing one
        /// changes both paths.
        /// </summary>
        private const int s_iDefaultPriority = 128;
        private const float s_fDefaultDopplerLevel = 1.0F;
        private const float s_fReverbZoneMix = 1.0F;
        private const float s_fDefaultSpread = 0.0F;
        private const float s_fDefaultMinDistance = 1.0F;
        private const float s_fDefaultMaxDistance = 500.0F;
    }
}
