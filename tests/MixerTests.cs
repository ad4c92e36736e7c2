using ELLEDEX.Audio;
using ELLEDEX.Audio.Example;
using ELLEDEX.GameState;
using ELLEDEX.LoadingScreenSystem;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ELLEDEX.Audio.Tests
{
    internal static class Started
    {
        /// <summary>
        /// The example's scene after its first frame, when the Start messages have run.
        /// </summary>
        public static AudioScene Scene(bool _bDebug = false)
        {
            AudioScene scene = new AudioScene(_bDebug);
            // One frame is stepped so the state that Start sets up, such as the loading screen
            // snapshot, is in place before a test asserts on it.
            StandIn.StepFrame(AudioScene.c_fFrameTime);
            return scene;
        }
    }

    /// <summary>
    /// These tests share static state through GameStateManager, LoadingScreen and
    /// AudioManager.Instance, which is why the assembly turns off test parallelization.
    /// </summary>
    public class MixerTests
    {
        [Fact]
        public void GamePauseAddsThePausedSnapshotAndResumeBringsBackTheDefault()
        {
            using AudioScene scene = Started.Scene();
            Assert.Same(scene.m_defaultSnapshot, scene.m_mixer.StandInCurrentSnapshot);

            GameStateManager.SetGamePaused(true);
            Assert.Same(scene.m_pausedSnapshot, scene.m_mixer.StandInCurrentSnapshot);
            Assert.Equal(scene.m_audioConstants.fGamePausedSnapshotTransitionTime, scene.m_mixer.StandInTransitionTime);

            GameStateManager.SetGamePaused(false);
            Assert.Same(scene.m_defaultSnapshot, scene.m_mixer.StandInCurrentSnapshot);
        }

        [Fact]
        public void LoadingScreenSnapshotIsSetAtStartAndFollowsTheFadesButNotABlackTransition()
        {
            // The fade is started before the scene is built so the scene starts behind the loading
            // screen. The finally block fades back because LoadingScreen is static and would
            // otherwise leak into later tests.
            LoadingScreen.FadeToBlack(false);
            try
            {
                using AudioScene scene = Started.Scene();
                Assert.Same(scene.m_loadingScreenSnapshot, scene.m_mixer.StandInCurrentSnapshot);
                // The snapshot set at start is applied instantly; only later fades use the
                // transition time from the constants.
                Assert.Equal(0.0F, scene.m_mixer.StandInTransitionTime);

                LoadingScreen.FadeToScreen();
                Assert.Same(scene.m_defaultSnapshot, scene.m_mixer.StandInCurrentSnapshot);

                // A fade with true leaves the snapshot alone. The screen is faded back first so
                // the next fade starts from a clear screen.
                LoadingScreen.FadeToBlack(true);
                Assert.Same(scene.m_defaultSnapshot, scene.m_mixer.StandInCurrentSnapshot);
                LoadingScreen.FadeToScreen();

                LoadingScreen.FadeToBlack(false);
                Assert.Same(scene.m_loadingScreenSnapshot, scene.m_mixer.StandInCurrentSnapshot);
                Assert.Equal(scene.m_audioConstants.fLoadingScreenSnapshotTransitionTime, scene.m_mixer.StandInTransitionTime);
            }
            finally
            {
                LoadingScreen.FadeToScreen();
            }
        }

        [Fact]
        public void NewestSnapshotWinsAndRemovingTheActiveOneFallsBack()
        {
            using AudioScene scene = Started.Scene();
            AudioManager audioManager = AudioManager.Instance;
            AudioMixerSnapshot combat = scene.m_mixer.StandInAddSnapshot("Combat");
            AudioMixerSnapshot underwater = scene.m_mixer.StandInAddSnapshot("Underwater");

            audioManager.AddActiveAudioSnapshot(combat);
            audioManager.AddActiveAudioSnapshot(underwater);
            Assert.Same(underwater, scene.m_mixer.StandInCurrentSnapshot);
            // Removing a snapshot that is not the newest leaves the newest one current.
            audioManager.RemoveActiveAudioSnapshot(combat);
            Assert.Same(underwater, scene.m_mixer.StandInCurrentSnapshot);

            // Re-adding combat makes it newest again. Removing it falls back to underwater, not
            // straight to the default.
            audioManager.AddActiveAudioSnapshot(combat);
            audioManager.RemoveActiveAudioSnapshot(combat);
            Assert.Same(underwater, scene.m_mixer.StandInCurrentSnapshot);
            audioManager.RemoveActiveAudioSnapshot(underwater);
            Assert.Same(scene.m_defaultSnapshot, scene.m_mixer.StandInCurrentSnapshot);
        }

        [Fact]
        public void SliderWritesTheGroupVolumeInDbWhileTheDefaultsKeepTheAuthoredValues()
        {
            using AudioScene scene = Started.Scene();
            // The last argument picks the master volume range over the default range; see the
            // worked numbers further down.
            AudioManager.Instance.SetNormalizedVolume(scene.m_musicGroup, 0.5F, false);
            AudioManager.Instance.SetNormalizedVolume(scene.m_masterGroup, 1.0F, true);

            scene.m_mixer.GetFloat("Music_Volume", out float fMusicDb);
            scene.m_mixer.GetFloat("Master_Volume", out float fMasterDb);
            Assert.Equal(-18.0F, fMusicDb, 0.1F);
            Assert.Equal(-1.0F, fMasterDb, 0.001F);
            // The defaults stay at their authored values after slider writes.
            Assert.Equal(-6.0F, AudioManager.Instance.fGetDefaultVolumeLevelDB(scene.m_musicGroup));
            Assert.Equal(-10.0F, AudioManager.Instance.fGetDefaultVolumeLevelDB(scene.m_ambienceGroup));
            Assert.Equal(0.81F, AudioManager.Instance.fGetDefaultVolumeLevelNormalized(scene.m_musicGroup, false));
        }

        [Fact]
        public void AudioConstantsAssetFeedsTheVolumeRangesAndTransitionTimes()
        {
            using AudioScene scene = Started.Scene();
            // These fields are changed after Start, so the ranges and times must be read on each
            // call rather than cached.
            StandIn.SetField(scene.m_audioConstants, "m_v2MasterMixerGroupVolumeRange", new Vector2(-60.0F, -2.0F));
            StandIn.SetField(scene.m_audioConstants, "m_v2DefaultMixerGroupVolumeRange", new Vector2(-40.0F, 0.0F));
            StandIn.SetField(scene.m_audioConstants, "m_fSnapshotTransitionTime", 2.0F);
            StandIn.SetField(scene.m_audioConstants, "m_fGamePausedSnapshotTransitionTime", 0.3F);

            AudioManager.Instance.SetNormalizedVolume(scene.m_masterGroup, 1.0F, true);
            AudioManager.Instance.SetNormalizedVolume(scene.m_sfxGroup, 0.0F, false);
            scene.m_mixer.GetFloat("Master_Volume", out float fMasterDb);
            scene.m_mixer.GetFloat("SFX_Volume", out float fSfxDb);
            // Master at 1.0 gives the top of its range, -2 dB. SFX at 0.0 gives the bottom of the
            // default range, -40 dB.
            Assert.Equal(-2.0F, fMasterDb, 0.001F);
            Assert.Equal(-40.0F, fSfxDb, 0.001F);

            AudioManager.Instance.AddActiveAudioSnapshot(scene.m_mixer.StandInAddSnapshot("Combat"));
            // An ordinary snapshot uses the general transition time. Pausing uses its own time.
            Assert.Equal(2.0F, scene.m_mixer.StandInTransitionTime);
            GameStateManager.SetGamePaused(true);
            Assert.Equal(0.3F, scene.m_mixer.StandInTransitionTime);
        }

        [Fact]
        public void NewestListenerIsEnabledAndDisablingItFallsBackUnlessThePreviousWasDestroyed()
        {
            using AudioScene scene = Started.Scene();
            AudioListener firstListener = scene.m_listener.GetComponent<AudioListener>();
            SetActiveAudioListener camera = scene.AddListener("Camera");
            AudioListener cameraListener = camera.GetComponent<AudioListener>();
            // The newest listener is the only one enabled.
            Assert.True(cameraListener.enabled);
            Assert.False(firstListener.enabled);

            camera.enabled = false;
            Assert.True(firstListener.enabled);
            Assert.False(cameraListener.enabled);
            // The first listener, the one that was active, is disabled here. The camera, disabled
            // earlier, does not come back.
            scene.m_listener.enabled = false;
            Assert.False(cameraListener.enabled);

            scene.m_listener.enabled = true;
            camera.enabled = true;
            // With both enabled again the camera is newest. Destroying the earlier one leaves the
            // camera enabled.
            Object.Destroy(scene.m_listener.gameObject);
            Assert.True(cameraListener.enabled);
            // With the previous listener destroyed, nothing is left to fall back to, so no
            // listener stays enabled.
            camera.enabled = false;
            Assert.False(cameraListener.enabled);
        }
    }
}
