/*
 * Adds a minimum and maximum interval in seconds, by default 1 to 3, to a random clip list.
 */
using UnityEngine;

namespace ELLEDEX.Audio
{
    [System.Serializable]
    public class IntervalAudioClipDataList : AudioClipDataList
    {
        [Tooltip("The Min & Max interval duration in seconds between One Shots.")]
        public Vector2 m_v2Interval = new Vector2(1.0F, 3.0F);
    }
}
