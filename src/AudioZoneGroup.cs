/*
 * Asset that pairs a zone name with the mixer group that SetAudioZoneGroup routes audio into;
 * ToString returns the name.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace ELLEDEX.Audio
{
    [CreateAssetMenu(fileName = "AudioZoneGroup_", menuName = "Audio/AudioZoneGroup")]
    public class AudioZoneGroup : ScriptableObject
    {
        public string           m_strName;
        public AudioMixerGroup  m_audioMixerGroup;

        public override string ToString()
        {
            return m_strName;
        }
    }
}
