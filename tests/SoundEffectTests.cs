/*
 * Exercises the audio helpers against a started audio scene. Each test builds clip data on one of
 * the scene's mixer groups and plays it through GameplaySFXHelper, UIAudio or the clip data
 * itself. It then advances time with AudioScene.Run or a single frame step and asserts on the
 * AutoRecycleAudioSource or AudioSource that played. Pool reuse is proven by requesting a new
 * source after the first has gone inactive and expecting the very same object back. Every scene is
 * created with using, so GameplaySFXHelper.Instance and UIAudio are only called while a scene is
 * alive.
 */
using ELLEDEX.Audio.Example;
using ELLEDEX.GameState;
using UnityEngine;
using Xunit;

namespace ELLEDEX.Audio.Tests
{
    public class SoundEffectTests
    {
        /// <summary>
        /// Shared world position whose y of 2 lets the first test confirm the pooled source was
        /// moved to the requested point.
        /// </summary>
        private static readonly Vector3 s_v3Position = new Vector3(1.0F, 2.0F, 3.0F);

        [Fact]
        public void WorldOneShotPlaysFromThePoolWithItsSettingsAndItsSourceIsReusedWhenTheClipEnds()
        {
            using AudioScene scene = Started.Scene();
            AudioClipData hitSfx = AudioScene.CreateClipData(AudioScene.CreateClip("Hit", 0.2F), scene.m_sfxGroup);
            // Volume 0.7 and randomized pitching are set so the assertions below can expect a
            // pitch between 0.85 and 1.15 that is not the plain 1.
            hitSfx.m_settings.m_fVolume = 0.7F;
            hitSfx.m_settings.m_bEnableRandomizedPitching = true;

            AutoRecycleAudioSource hit = GameplaySFXHelper.Instance.PlayOneShot(hitSfx, s_v3Position, Quaternion.identity, new Audio3DSettings { m_fMaxDistance = 40.0F });
            Assert.True(hit.AudioSource.isPlaying);
            Assert.Same(hitSfx.m_audioClip, hit.AudioSource.clip);
            Assert.Same(scene.m_sfxGroup, hit.AudioSource.outputAudioMixerGroup);
            Assert.Equal(0.7F, hit.AudioSource.volume);
            Assert.InRange(hit.AudioSource.pitch, 0.85F, 1.15F);
            Assert.NotEqual(1.0F, hit.AudioSource.pitch);
            Assert.Equal(40.0F, hit.AudioSource.maxDistance);
            Assert.Equal(2.0F, hit.transform.position.y);

            // Half a second outlasts the 0.2 second clip, so the source should have deactivated
            // itself. The next one-shot without 3D settings must hand back that same object, with
            // max distance reset from 40 to 500.
            AudioScene.Run(0.5F);
            Assert.False(hit.gameObject.activeSelf);
            Assert.Same(hit, GameplaySFXHelper.Instance.PlayOneShot(hitSfx));
            Assert.Equal(500.0F, hit.AudioSource.maxDistance);
        }

        [Fact]
        public void WorldLoopUnderAParentPlaysUntilStopLoopReturnsItToThePool()
        {
            using AudioScene scene = Started.Scene();
            AudioClipData torchSfx = AudioScene.CreateClipData(AudioScene.CreateClip("Torch", 1.0F), scene.m_sfxGroup);
            Transform torchHolder = scene.m_listener.transform;

            // Passing torchHolder parents the pooled source under the listener's transform.
            // Running 2.5 seconds, well past the 1 second clip, shows the loop keeps playing until
            // StopLoop both stops and deactivates it.
            AutoRecycleAudioSource torch = GameplaySFXHelper.Instance.PlayLoop(torchSfx, s_v3Position, Quaternion.identity, torchHolder);
            Assert.Same(torchHolder, torch.transform.parent);
            AudioScene.Run(2.5F);
            Assert.True(torch.AudioSource.isPlaying);
            Assert.True(torch.AudioSource.loop);

            GameplaySFXHelper.Instance.StopLoop(torch);
            Assert.False(torch.AudioSource.isPlaying);
            Assert.False(torch.gameObject.activeSelf);
        }

        [Fact]
        public void ClipStartsAtMostOnceAFrameWhileTheCheckIsOnAndNeedsAClipAndSettings()
        {
            using AudioScene scene = Started.Scene();
            GameplaySFXHelper sfxHelper = GameplaySFXHelper.Instance;
            AudioClipData stepSfx = AudioScene.CreateClipData(AudioScene.CreateClip("Step", 0.2F), scene.m_sfxGroup);

            // The first play in a frame succeeds, while a second one-shot or a loop in the same
            // frame returns null until a frame step clears the per-frame guard.
            Assert.NotNull(sfxHelper.PlayOneShot(stepSfx));
            Assert.Null(sfxHelper.PlayOneShot(stepSfx));
            Assert.Null(sfxHelper.PlayLoop(stepSfx, s_v3Position, Quaternion.identity));
            StandIn.StepFrame(AudioScene.c_fFrameTime);
            Assert.NotNull(sfxHelper.PlayOneShot(stepSfx));

            // Switching the per-frame check off by setting its private field lets a repeat play
            // through in the same frame. An AudioClipData with no clip, or null settings, still
            // yields null.
            StandIn.SetField(sfxHelper, "m_bCheckPlayedThisFrame", false);
            Assert.NotNull(sfxHelper.PlayOneShot(stepSfx));
            Assert.Null(sfxHelper.PlayOneShot(new AudioClipData()));
            Assert.Null(sfxHelper.PlayOneShot(stepSfx.m_audioClip, null, s_v3Position, Quaternion.identity));
        }

        [Fact]
        public void UISoundPlaysWhileTheGameIsPausedAndReturnsToItsLocalPoolAfterward()
        {
            using AudioScene scene = Started.Scene();
            AudioClipData clickSfx = AudioScene.CreateClipData(AudioScene.CreateClip("Click", 0.2F), scene.m_uiGroup);
            // The UI sound must play and finish within 0.5 seconds even while the game is paused.
            GameStateManager.SetGamePaused(true);

            AutoRecycleAudioSource click = UIAudio.PlayOneShot(clickSfx);
            Assert.Same(scene.m_uiAudio.transform, click.transform.parent);
            Assert.True(click.AudioSource.isPlaying);
            AudioScene.Run(0.5F);
            Assert.False(click.AudioSource.isPlaying);

            // The finished source is only seen inactive once the game is unpaused and one frame
            // has passed. PlayLoop then reuses and reactivates it.
            GameStateManager.SetGamePaused(false);
            StandIn.StepFrame(AudioScene.c_fFrameTime);
            Assert.False(click.gameObject.activeSelf);
            Assert.Same(click, UIAudio.PlayLoop(clickSfx));
            Assert.True(click.gameObject.activeSelf);
        }

        [Fact]
        public void UIAudioLogsEachPlayOnlyWithItsDebugSwitchOn()
        {
            // Console output is redirected so the debug log can be read back; the finally block
            // restores the original writer even if a play throws.
            System.IO.TextWriter console = System.Console.Out;
            System.IO.StringWriter debugLog = new System.IO.StringWriter();
            System.IO.StringWriter quietLog = new System.IO.StringWriter();
            try
            {
                System.Console.SetOut(debugLog);
                // Started.Scene(true) turns the debug switch on, so both plays should log their
                // kind and clip name. The second scene, built with false, should write nothing
                // mentioning UIAudio.
                using (AudioScene scene = Started.Scene(true))
                {
                    UIAudio.PlayOneShot(AudioScene.CreateClipData(AudioScene.CreateClip("Click", 0.2F), scene.m_uiGroup));
                    UIAudio.PlayLoop(AudioScene.CreateClipData(AudioScene.CreateClip("Hum", 1.0F), scene.m_uiGroup));
                }
                System.Console.SetOut(quietLog);
                using (AudioScene scene = Started.Scene(false))
                {
                    UIAudio.PlayOneShot(AudioScene.CreateClipData(AudioScene.CreateClip("Click", 0.2F), scene.m_uiGroup));
                }
            }
            finally
            {
                System.Console.SetOut(console);
            }
            Assert.Contains("UIAudio PlayOneShot Click", debugLog.ToString());
            Assert.Contains("UIAudio PlayLoop Hum", debugLog.ToString());
            Assert.DoesNotContain("UIAudio", quietLog.ToString());
        }

        [Fact]
        public void ClipDataAndSettingsAreCopiedToTheGivenSource()
        {
            using AudioScene scene = Started.Scene();
            AudioSource loopSource = scene.Add<AudioSource>("LoopSource");
            AudioSource oneShotSource = scene.Add<AudioSource>("OneShotSource");
            AudioClipData humSfx = AudioScene.CreateClipData(AudioScene.CreateClip("Hum", 1.0F), scene.m_ambienceGroup);
            humSfx.m_settings.m_fVolume = 0.5F;
            humSfx.m_settings.m_fPitch = 1.2F;
            humSfx.m_settings.m_fSpatialBlend = 1.0F;
            humSfx.m_settings.m_bEnableRandomizedPitching = true;

            // PlayLoop assigns the clip and loops it. The pitch is expected to stay at the set 1.2
            // even though randomized pitching is on.
            humSfx.PlayLoop(loopSource);
            Assert.Same(humSfx.m_audioClip, loopSource.clip);
            Assert.True(loopSource.loop && loopSource.isPlaying);
            Assert.Equal(1.2F, loopSource.pitch);
            Assert.Equal(1.0F, loopSource.spatialBlend);
            // PlayOneShot leaves the source's clip unassigned yet plays it through the clip data's
            // mixer group.
            humSfx.PlayOneShot(oneShotSource);
            Assert.Null(oneShotSource.clip);
            Assert.True(oneShotSource.isPlaying);
            Assert.Same(scene.m_ambienceGroup, oneShotSource.outputAudioMixerGroup);

            // The copy constructor carries volume, pitch, spatial blend and mixer group across,
            // but randomized pitching comes out off.
            AudioClipSettings copy = new AudioClipSettings(humSfx.m_settings);
            Assert.Equal((0.5F, 1.2F, 1.0F), (copy.m_fVolume, copy.m_fPitch, copy.m_fSpatialBlend));
            Assert.Same(scene.m_ambienceGroup, copy.m_audioMixerGroup);
            Assert.False(copy.m_bEnableRandomizedPitching);

            // SetSettings takes the source by ref. With the custom curve flag it applies Custom
            // rolloff and the 2 to 50 distances. Clearing the flag gives Logarithmic, and
            // SetDefaultValues gives Logarithmic from 1 to 500.
            Audio3DSettings audio3DSettings = new Audio3DSettings { m_bUseCustomCurve = true, m_fMinDistance = 2.0F, m_fMaxDistance = 50.0F };
            audio3DSettings.SetSettings(ref loopSource);
            Assert.Equal((AudioRolloffMode.Custom, 2.0F, 50.0F), (loopSource.rolloffMode, loopSource.minDistance, loopSource.maxDistance));
            audio3DSettings.m_bUseCustomCurve = false;
            audio3DSettings.SetSettings(ref loopSource);
            Assert.Equal(AudioRolloffMode.Logarithmic, loopSource.rolloffMode);
            Audio3DSettings.SetDefaultValues(ref loopSource);
            Assert.Equal((AudioRolloffMode.Logarithmic, 1.0F, 500.0F), (loopSource.rolloffMode, loopSource.minDistance, loopSource.maxDistance));
        }

        [Fact]
        public void RandomClipIsNullForNoneTheOnlyOneForOneAndNeverTheLastPickWhenSkipping()
        {
            // An empty list returns null, and a single clip is returned even when skipping the
            // last pick.
            AudioClip[] arClips = { AudioScene.CreateClip("A", 1.0F), AudioScene.CreateClip("B", 1.0F), AudioScene.CreateClip("C", 1.0F) };
            IntervalAudioClipDataList clipList = new IntervalAudioClipDataList();
            Assert.Null(clipList.GetRandomClip(true));
            clipList.m_arAudioClips = new[] { arClips[1] };
            Assert.Same(arClips[1], clipList.GetRandomClip(true));

            // With three clips, 50 consecutive picks must each differ from the one before and come
            // from the array.
            clipList.m_arAudioClips = arClips;
            AudioClip lastClip = clipList.GetRandomClip(true);
            for (int i = 0; i < 50; ++i)
            {
                AudioClip clip = clipList.GetRandomClip(true);
                Assert.NotSame(lastClip, clip);
                Assert.Contains(clip, arClips);
                lastClip = clip;
            }
        }
    }
}
