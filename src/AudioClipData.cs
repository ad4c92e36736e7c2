/*
 * Pairs an AudioClip with AudioClipSettings and plays it on an AudioSource supplied by the caller.
 * It can play as a loop that replaces the source's clip, or as a one-shot that leaves that clip
 * untouched. Both paths copy the settings first, then set loop, then play. A null source or a null
 * clip makes them return without doing anything.
 */
using UnityEngine;

namespace ELLEDEX.Audio
{
    [System.Serializable]
    public class AudioClipData
    {
        public AudioClipData()
        {
            m_settings = new AudioClipSettings();
        }

        public void PlayLoop(AudioSource _audioSource)
        {
            if (_audioSource == null || m_audioClip == null)
            {
                return;
            }

            // Passing true puts the clip on the source, which Play() needs because it plays
            // whatever clip the source holds.
            CopySettingsToAudioSource(_audioSource, true);
            _audioSource.loop = true;

            _audioSource.Play();
        }

        public void PlayOneShot(AudioSource _audioSource)
        {
            if (_audioSource == null || m_audioClip == null)
            {
                return;
            }

            // Passing false leaves the source's clip as it is, since PlayOneShot receives the clip
            // directly.
            CopySettingsToAudioSource(_audioSource, false);
            _audioSource.loop = false;

            _audioSource.PlayOneShot(m_audioClip);
        }

        public void CopySettingsToAudioSource(AudioSource _audioSource, bool _bCopyAudioClip)
        {
            // Relies on m_settings not being null; the constructor creates one.
            m_settings.CopySettingsToAudioSource(_audioSource);

            if (_bCopyAudioClip)
            {
                _audioSource.clip = m_audioClip;
            }
        }

        public AudioClip m_audioClip;

        public AudioClipSettings m_settings;
    }
}
