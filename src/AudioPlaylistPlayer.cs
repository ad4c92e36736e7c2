/*
 * Plays an AudioPlaylist by alternating between two AudioSources, so the outgoing clip fades out
 * on one while the next clip fades in on the other. Play stores the playlist and settings, then
 * either starts playback or hands over to the next clip. Update watches the active source and
 * calls PlayNextClip once the source's remaining time fits inside the crossfade. Stop only sets a
 * flag, and the next Update does the fade-out through DoStop. Every fade runs through
 * coroFadeAudioSource, which shares the fade-in wait flag with Update.
 */
using LB_Utility.Unity.Extensions;
using System.Collections;
using UnityEngine;

namespace ELLEDEX.Audio
{
    public class AudioPlaylistPlayer : MonoBehaviour
    {
        /// <summary>
        /// The two sources take turns. PlayClip moves playback to whichever source was not active,
        /// so one source can fade out while the other fades in.
        /// </summary>
        [SerializeField] private AudioSource        m_audioSourceA          = null;
        [SerializeField] private AudioSource        m_audioSourceB          = null;

        private AudioPlaylist   m_playlist                      = null;
        /// <summary>
        /// Source that currently carries the playlist. It is null until the first PlayClip, so the
        /// first clip goes on source A.
        /// </summary>
        private AudioSource     m_activeAudioSource             = null;
        /// <summary>
        /// Settings of the clip on the active source. When this is null there is nothing to resume,
        /// and StartPlaying fetches a fresh clip from the playlist.
        /// </summary>
        private AudioPlaylist.ClipData         m_activeAudioClip               = null;
        /// <summary>
        /// Playlist position passed by reference to GetNextAudioClip. Play sets it back to -1
        /// whenever it is given a different playlist.
        /// </summary>
        private int             m_iActiveAudioClip              = -1;
        private bool            m_bShuffle                      = false;
        private bool            m_bLoop                         = false;
        /// <summary>
        /// When set, fade-outs pause the source instead of stopping it, and DoStop keeps both the
        /// playlist and the clip so a later Play can resume them.
        /// </summary>
        private bool            m_bPauseAfterFadeOut            = false;
        /// <summary>
        /// Set by Play and cleared by DoStop; Update only advances clips while this is true.
        /// </summary>
        private bool            m_bPlaying                      = false;
        /// <summary>
        /// Handles of the running fades, passed by reference to the coroutine extension calls.
        /// DoStop reads a non-null fade-out handle as a sign that the inactive source may still
        /// hold an old clip.
        /// </summary>
        private IEnumerator     m_coroFadeOut                   = null;
        private IEnumerator     m_coroFadeIn                    = null;
        /// <summary>
        /// Set by Stop and consumed by the next Update, so the stop itself happens in the main
        /// loop.
        /// </summary>
        private bool m_bStopping = false;
        /// <summary>
        /// True while a fade waits out its delay. It keeps Update from taking a source that has not
        /// started yet as finished.
        /// </summary>
        private bool m_bWaitingForFadeInDelay = false;

        /// <summary>
        /// Maps normalized fade time 0..1 to the blend factor. The default curve eases in and out.
        /// </summary>
        [SerializeField] private AnimationCurve m_fadeCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        private bool bAudioSourceAActive
        {
            get { return m_activeAudioSource == m_audioSourceA; }
        }

        /// <summary>
        /// Returns the source that is not active. With no active source yet, this is source A.
        /// </summary>
        private AudioSource InactiveAudioSource
        {
            get { return m_activeAudioSource == m_audioSourceA ? m_audioSourceB : m_audioSourceA; }
        }

        private void Awake()
        {
            // Both sources start silent, so the first fade-in rises from zero, because fades start
            // from the current volume.
            m_audioSourceA.volume = 0f;
            m_audioSourceB.volume = 0f;
        }

        private void Update()
        {
            try
            {
                // A pending Stop is handled before the checks below, so it runs even when the
                // player has nothing to watch.
                if (m_bStopping)
                {
                    DoStop();
                }
                // Skipped when there is no active source or clip, while stopped, or while the time
                // scale is zero, so a paused game does not advance the playlist.
                if (!m_activeAudioSource || !m_activeAudioSource.clip || m_activeAudioClip == null || !m_bPlaying || Time.timeScale < Mathf.Epsilon)
                {
                    return;
                }

                // The next clip starts once the remaining time fits inside the crossfade, e.g. a
                // 60s clip with a 3s crossfade switches at 57s; it also switches if the source
                // stopped on its own, not while it still waits out its fade-in delay.
                if (m_activeAudioSource.clip.length - m_activeAudioSource.time <= m_activeAudioClip.fCrossFadeTime || (!m_activeAudioSource.isPlaying && !m_bWaitingForFadeInDelay))
                {
                    PlayNextClip();
                }
            }
            catch (System.Exception e)
            {
                // Exceptions are logged together with the source and clip state instead of being
                // rethrown, so Update keeps running on later frames.
                Debug.LogError(string.Format("AudioPlaylistPlayer {0} caused an exception {1}. ActiveAudioSource is {2}. Clip of ActiveAudioSource is {3}.", gameObject.name, e, m_activeAudioSource, m_activeAudioSource?.clip)
                    + string.Format("ActiveAudioClip is {0} and the clip of that is {1}", m_activeAudioClip, m_activeAudioClip?.AudioClip));
            }
        }

        /// <summary>
        /// Both sources are routed to the group's mixer group, so the output stays the same when
        /// playback switches sources.
        /// </summary>
        public void SetAudioZoneGroup(AudioZoneGroup _group)
        {
            m_audioSourceA.outputAudioMixerGroup = _group.m_audioMixerGroup;
            m_audioSourceB.outputAudioMixerGroup = _group.m_audioMixerGroup;
        }

        /// <summary>
        /// With the same playlist already playing, Play only updates the shuffle, loop and pause
        /// settings and returns. A different playlist resets the position, and if the player is
        /// still playing it crossfades straight into that playlist's next clip.
        /// </summary>
        public void Play(AudioPlaylist _playlist, bool _bShuffle, bool _bLoop, bool _bPauseAfterFadeOut)
        {
            if (m_bStopping)
            {
                // A Stop that Update has not handled yet is cancelled by this Play.
                m_bStopping = false;
            }
            bool bDifferentPlaylist = _playlist != m_playlist;
            m_playlist              = _playlist;
            m_bShuffle              = _bShuffle;
            m_bLoop                 = _bLoop;
            m_bPauseAfterFadeOut    = _bPauseAfterFadeOut;

            if (bDifferentPlaylist)
            {
                // Resets the position that GetNextAudioClip works from, for the new playlist.
                m_iActiveAudioClip = -1;
            }
            else
            {
                if (m_bPlaying)
                {
                    return;
                }
            }

            // Both sources follow the playlist's choice to ignore listener pause and volume. That
            // choice also makes fades run in unscaled time.
            AudioSourceIgnoreListener(m_audioSourceA, m_playlist.bPlayWhileGamePaused);
            AudioSourceIgnoreListener(m_audioSourceB, m_playlist.bPlayWhileGamePaused);
            // This is only reached with a different playlist. If the old playlist is still
            // playing, the new one crossfades in, and m_bPlaying stays set.
            if (m_bPlaying)
            {
                // The playlist is playing the same playlist & we have maybe just changed the settings
                PlayNextClip();
                return;
            }

            if (bDifferentPlaylist)
            {
                // the playlist is stopped / performing fade out
                m_activeAudioClip = null; // reset the memory of the last played sound source - the "generated" clip will be used
            }
            
            // Starts a stopped player. StartPlaying resumes the kept clip if one is set; otherwise
            // it fetches the first clip.
            StartPlaying();
            m_bPlaying = true;
        }

        /// <summary>
        /// One flag covers both listener pause and listener volume, so a source that plays through
        /// a pause also ignores the global listener volume.
        /// </summary>
        private static void AudioSourceIgnoreListener(AudioSource _audioSource, bool _bIgnore)
        {
            _audioSource.ignoreListenerPause = _bIgnore;
            _audioSource.ignoreListenerVolume = _bIgnore;
        }

        private void StartPlaying()
        {
            if (m_activeAudioSource && m_activeAudioClip != null)
            {
                // Given that we have an active audio source maybe because we paused for example, play again
                this.StopCoroutine(ref m_coroFadeOut);
                // Resuming fades back up to the clip's volume over the clip's crossfade time,
                // starting from whatever volume the fade-out reached.
                this.StartCoroutine(ref m_coroFadeIn, coroFadeAudioSource(m_activeAudioSource, true, m_activeAudioClip.fVolume, m_activeAudioClip.fCrossFadeTime));
                return;
            }

            // Otherwise the next clip comes from the playlist, with no old clip to fade out.
            // Setting bDontFadeFirstClip makes that clip start at full volume at once.
            AudioPlaylist.ClipData newClip = m_playlist.GetNextAudioClip(ref m_iActiveAudioClip, m_bShuffle, m_bLoop);
            PlayClip(newClip, newClip.fCrossFadeTime, newClip.fFadeInOffset, !m_playlist.bDontFadeFirstClip);
        }

        private void PlayNextClip()
        {
            // The new clip's own crossfade time and offset are only used when nothing is playing.
            AudioPlaylist.ClipData newClip = m_playlist.GetNextAudioClip(ref m_iActiveAudioClip, m_bShuffle, m_bLoop);
            float fCrossFadeTime = newClip.fCrossFadeTime;
            float fFadeInOffset = newClip.fFadeInOffset;

            if (m_activeAudioSource != null && m_activeAudioClip != null)
            {
                // With a clip playing, the outgoing clip's crossfade time drives both fades, and
                // its pause-after-clip is added to the delay. For example, a 2s pause plus a 0.5s
                // offset delays the fade-in by 2.5s.
                fCrossFadeTime = m_activeAudioClip.fCrossFadeTime;
                fFadeInOffset += m_activeAudioClip.fPauseAfterClip;
                // The old source fades to zero and drops its clip when done, while PlayClip
                // switches to the other source.
                this.StartCoroutine(ref m_coroFadeOut, coroFadeAudioSource(m_activeAudioSource, false, 0, fCrossFadeTime, _bNullClipOnFinish: true));
            }
            PlayClip(newClip, fCrossFadeTime, fFadeInOffset);
        }

        private void PlayClip(AudioPlaylist.ClipData _clip, float _fCrossFadeTime, float _fFadeInDelay, bool _bFadeIn = true)
        {
            // The active source is switched before the clip is assigned, so the outgoing source
            // keeps its own clip for its fade-out.
            m_activeAudioClip = _clip;
            m_activeAudioSource = bAudioSourceAActive ? m_audioSourceB : m_audioSourceA;
            m_activeAudioSource.clip = m_activeAudioClip.AudioClip;

            if (_bFadeIn)
            {
                this.StartCoroutine(ref m_coroFadeIn, coroFadeAudioSource(m_activeAudioSource, 
                                        _bFadeIn:           true, 
                                        _fTargetVolume:     m_activeAudioClip.fVolume, 
                                        _fDuration:         _fCrossFadeTime,
                                        _fDelay:            _fFadeInDelay,
                                        _bNullClipOnFinish: false));
            }
            else
            {
                // Without a fade, the clip starts at once at its set volume.
                m_activeAudioSource.volume = m_activeAudioClip.fVolume;
                m_activeAudioSource.Play();
            }
        }

        public void Stop()
        {
            // Stopping is deferred to the next Update, and a Play call made before then clears the
            // request.
            m_bStopping = true;
        }

        /// <summary>
        /// Fades the active source out over the current clip's crossfade time and clears the
        /// playing state. When a fade-out handle exists, the inactive source is silenced and
        /// emptied at once.
        /// </summary>
        private void DoStop()
        {
            m_bStopping = false;
            m_bPlaying = false;
            if (m_activeAudioSource != null)
            {
                this.StopCoroutine(ref m_coroFadeIn);

                if (m_coroFadeOut != null && InactiveAudioSource != null)
                {
                    InactiveAudioSource.volume = 0f;
                    InactiveAudioSource.clip = null;
                }
                // With pause-after-fade-out, the clip stays on the source so it can be resumed;
                // otherwise the clip is cleared when the fade ends.
                this.StartCoroutine(ref m_coroFadeOut, coroFadeAudioSource(m_activeAudioSource, false, 0, m_activeAudioClip.fCrossFadeTime, _bNullClipOnFinish: !m_bPauseAfterFadeOut));

                // When pausing after fade-out, the playlist and the clip are kept so the next Play
                // of the same playlist resumes it through StartPlaying.
                if (!m_bPauseAfterFadeOut)
                {
                    m_activeAudioClip = null;
                }
            }
            if (!m_bPauseAfterFadeOut)
            {
                // Forgetting the playlist makes the next Play see it as a different playlist, so
                // playback starts over.
                m_playlist = null;
            }
        }

        /// <summary>
        /// Waits out the delay in real time, starts the source if this is a fade-in, then moves the
        /// volume from its current value to the target along the curve. A fade-out ends by pausing
        /// or stopping the source.
        /// </summary>
        private IEnumerator coroFadeAudioSource(AudioSource _audioSource, bool _bFadeIn, float _fTargetVolume, float _fDuration, float _fDelay = 0, bool _bNullClipOnFinish = false)
        {
            float fStartVolume = _audioSource.volume;
            // Set before the wait, so Update sees it in the same frame.
            m_bWaitingForFadeInDelay = _fDelay > 0;
            if (_fDelay > 0)
            {
                yield return new WaitForSecondsRealtime(_fDelay); 
                m_bWaitingForFadeInDelay = false;
            }
            float fTime = 0f;
            // A fade-in only starts playback here, after the delay, so the delay decides when the
            // clip begins.
            if(_bFadeIn && !_audioSource.isPlaying)
            {
                _audioSource.Play();
            }
            // A duration of zero or less skips the loop, and the volume jumps straight to the
            // target.
            while (fTime < _fDuration)
            {
                // A source that plays while the game is paused fades in real time, as time scale is zero.
                fTime += _audioSource.ignoreListenerPause ? Time.unscaledDeltaTime : Time.deltaTime;
                // Example: halfway through a 2s fade from 0 to 0.8, the default curve gives 0.5,
                // so the volume becomes 0.4.
                _audioSource.volume = Mathf.Lerp(fStartVolume, _fTargetVolume, m_fadeCurve.Evaluate(fTime / _fDuration));
                yield return null;
            }

            // The exact target is set after the loop, which also covers a zero duration.
            _audioSource.volume = _fTargetVolume;
            if (!_bFadeIn)
            {
                // The pause setting is read at the end of the fade, not when the fade began.
                if (m_bPauseAfterFadeOut)
                {
                    _audioSource.Pause();
                }
                else
                {
                    _audioSource.Stop();
                }
            }

            if (_bNullClipOnFinish)
            {
                _audioSource.clip = null;
            }
        }
    }
}
