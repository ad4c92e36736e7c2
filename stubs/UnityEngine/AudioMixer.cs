// Stand-in for the Unity engine: the audio mixer asset with its groups, snapshots and exposed
// parameters. No sound is mixed; the host reads the current snapshot and the parameters.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public sealed class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_dictExposedParameters = new Dictionary<string, float>();

        /// <summary>
        /// The snapshot of the last TransitionTo, and its transition time in seconds.
        /// </summary>
        public AudioMixerSnapshot StandInCurrentSnapshot { get; internal set; }
        public float StandInTransitionTime { get; internal set; }

        public AudioMixerGroup StandInAddGroup(string _strName)
        {
            return new AudioMixerGroup { name = _strName, audioMixer = this };
        }

        public AudioMixerSnapshot StandInAddSnapshot(string _strName)
        {
            return new AudioMixerSnapshot { name = _strName, audioMixer = this };
        }

        public void StandInExposeParameter(string _strName, float _fValue)
        {
            m_dictExposedParameters[_strName] = _fValue;
        }

        public bool GetFloat(string _strName, out float _fValue)
        {
            return m_dictExposedParameters.TryGetValue(_strName, out _fValue);
        }

        public bool SetFloat(string _strName, float _fValue)
        {
            if (!m_dictExposedParameters.ContainsKey(_strName))
            {
                return false;
            }
            m_dictExposedParameters[_strName] = _fValue;
            return true;
        }
    }

    public sealed class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public sealed class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        public void TransitionTo(float _fTimeToReach)
        {
            audioMixer.StandInCurrentSnapshot = this;
            audioMixer.StandInTransitionTime = _fTimeToReach;
        }
    }
}
