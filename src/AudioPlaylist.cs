/*
 * A ScriptableObject playlist: a list of clips, each with its own volume, pause-after time,
 * crossfade time and fade-in offset, plus an optional intro clip. Callers keep the current index
 * and pass it by ref to GetNextAudioClip. That method advances the index according to the shuffle
 * and loop flags and returns the next clip's data. GetAudioClip returns null for any out-of-range
 * index, so an empty list yields null rather than an exception in the in-order path. Two flags
 * tell the player whether to keep playing during pause and whether to skip the first fade-in.
 */
using System.Collections.Generic;
using LB_Utility.Extensions;
using UnityEngine;

namespace ELLEDEX.Audio
{
    [CreateAssetMenu(menuName = "Audio/Playlist", fileName = "AudioPlaylist_")]
    public class AudioPlaylist : ScriptableObject
    {
        public bool bPlayWhileGamePaused
        {
            get { return m_bPlayWhileGamePaused; }
        }

        public bool bDontFadeFirstClip
        {
            get { return m_bDontFadeFirstClip; }
        }

        public ClipData GetAudioClip(int _iIndex)
        {
            // Null is the only signal for "no clip"; callers must check for it.
            if (_iIndex < 0 || _iIndex >= m_liAudioClips.Count)
            {
                return null;
            }

            return m_liAudioClips[_iIndex];
        }

        /// <summary>
        /// r_iCurrentClip below zero means nothing has played yet; the intro clip plays once and
        /// then sets the index so that the list goes on with clip 0.
        /// </summary>
        public ClipData GetNextAudioClip(ref int r_iCurrentClip, bool _bShuffle, bool _bLoop)
        {
            if (r_iCurrentClip < 0 && m_introClip.AudioClip != null)
            {
                // In order, the index before clip 0 is the last one, since the list wraps.
                r_iCurrentClip = _bLoop || _bShuffle ? 0 : m_liAudioClips.Count - 1;
                return m_introClip;
            }

            // Loop repeats the current clip rather than the whole list. With no intro and an index
            // of -1, this is skipped, so the first clip is chosen by the shuffle or in-order
            // branches.
            if (_bLoop && r_iCurrentClip >= 0)
            {
                return GetAudioClip(r_iCurrentClip);
            }
            else if (_bShuffle)
            {
                // The current index is passed as the one to avoid, and the chosen index is written
                // back into r_iCurrentClip.
                return m_liAudioClips.GetRandomElement(r_iCurrentClip, ref r_iCurrentClip);
            }
            else
            {
                ++r_iCurrentClip;
                // Coming from -1 the index is 0, so the modulo is skipped. Otherwise it wraps:
                // with 3 clips, index 2 becomes 3 and then 0.
                if (r_iCurrentClip > 0)
                {
                    r_iCurrentClip = (r_iCurrentClip % m_liAudioClips.Count);
                }
                return GetAudioClip(r_iCurrentClip);
            }
        }

        /// <summary>
        /// Per-clip playback data, read-only outside the Inspector through getters over the
        /// serialized fields.
        /// </summary>
        [System.Serializable]
        public class ClipData
        {
            public AudioClip AudioClip
            {
                get { return m_audioClip; }
            }

            /// <summary>
            /// Range keeps the stored volume within 0..1 in the Inspector.
            /// </summary>
            public float fVolume // Linear 0.0F - 1.0F
            {
                get { return m_fVolume; }
            }

            public float fPauseAfterClip // Unit: seconds
            {
                get { return m_fPauseAfterClip; }
            }

            /// <summary>
            /// Min keeps the crossfade, pause and offset times at zero or above in the Inspector.
            /// </summary>
            public float fCrossFadeTime // Unit: seconds
            {
                get { return m_fCrossfadeTime; }
            }

            public float fFadeInOffset
            {
                get { return m_fFadeInOffset; }
            }

            [SerializeField]
            private AudioClip m_audioClip;
            [SerializeField]
            [Range(0.0F, 1.0F)]
            private float m_fVolume = 1.0F;

            [SerializeField]
            [Min(0.0F)]
            private float m_fPauseAfterClip = 0.0F;

            [SerializeField]
            [Min(0.0F)]
            private float m_fCrossfadeTime = 0.0F;

            [SerializeField]
            [Min(0.0F)]
            private float m_fFadeInOffset = 0.0F;
        }

        [SerializeField]
        private bool m_bPlayWhileGamePaused;

        [SerializeField]
        private ClipData m_introClip;

        [SerializeField]
        [Tooltip("If true, when the playlist starts playing the first clip it will immediately start with the set volume instead of fading in.")]
        private bool m_bDontFadeFirstClip;

        [SerializeField]
        private List<ClipData> m_liAudioClips;
    }
}
