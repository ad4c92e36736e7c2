/*
 * Holds a set of clips with shared settings and picks one at random, optionally avoiding the
 * previous pick. A null or empty array gives null. A single clip is returned directly and does not
 * update the last-picked index.
 */
using LB_Utility;
using LB_Utility.Extensions;
using UnityEngine;

namespace ELLEDEX.Audio
{
    [System.Serializable]
    public class AudioClipDataList
    {
        public AudioClip GetRandomClip(bool _bSkipLastPicked)
        {
            if (m_arAudioClips == null || m_arAudioClips.Length == 0)
            {
                return null;
            }
            else if (m_arAudioClips.Length == 1)
            {
                return m_arAudioClips[0];
            }

            // Passes the last pick, or -1 when skipping is off, as the index to avoid, and
            // receives the new pick's index in m_iLastPicked.
            return m_arAudioClips.GetRandomElement(_bSkipLastPicked ? m_iLastPicked : -1, ref m_iLastPicked);
        }

        public AudioClipSettings m_settings;
        public AudioClip[] m_arAudioClips;
        /// <summary>
        /// Not serialized, so the last pick starts at -1 again after each load.
        /// </summary>
        [System.NonSerialized]
        private int m_iLastPicked = -1;
    }
}
