/*
 * Runs a fixed script of audio calls against a fresh AudioScene, advancing time between calls with
 * AudioScene.Run. First comes a town playlist on a zone routed to the music group. Then world
 * sound effects through GameplaySFXHelper, UI sounds through UIAudio, a pause and resume through
 * GameStateManager, a loading screen fade, a music volume change and a stop. After each step Print
 * reports the current mixer snapshot, the Music_Volume parameter, every source under the
 * AudioGroupManager, and any effect sources passed in. Print reads the scene through s_scene, so
 * it only works inside the using block.
 */
using ELLEDEX.GameState;
using ELLEDEX.LoadingScreenSystem;
using UnityEngine;

namespace ELLEDEX.Audio.Example
{
    /// <summary>
    /// Starts the audio system in the example scene and makes, a few frames apart, the calls a
    /// game makes, printing after each what a person would hear.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// This is set by the using statement in Main and disposed at its end.
        /// </summary>
        private static AudioScene s_scene;

        public static void Main()
        {
            using (s_scene = new AudioScene())
            {
                // A single frame runs before the first report.
                AudioScene.Run(AudioScene.c_fFrameTime);
                Print("Started");

                AudioZoneGroup townZone = AudioScene.CreateZoneGroup("Town", s_scene.m_musicGroup);
                AudioPlaylist townPlaylist = AudioScene.CreatePlaylist(
                    AudioScene.CreatePlaylistClip(AudioScene.CreateClip("TownIntro", 3.0F), 0.8F, 1.0F),
                    AudioScene.CreatePlaylistClip(AudioScene.CreateClip("TownDay", 5.0F), 1.0F, 1.5F),
                    AudioScene.CreatePlaylistClip(AudioScene.CreateClip("TownNight", 5.0F), 0.6F, 1.5F));
                AudioManager.Instance.AudioGroupManager.Play(townZone, townPlaylist, false, false, false);
                // The playlist has now run 1.0 s. After the next two runs it reaches 2.5 s and
                // then 4.5 s, measured against the 3 s intro clip.
                AudioScene.Run(1.0F);
                Print("Town playlist, 1 s in");
                AudioScene.Run(1.5F);
                Print("Town playlist, crossfading from the intro");
                AudioScene.Run(2.0F);
                Print("Town playlist, after the crossfade");

                AudioClipData hitSfx = AudioScene.CreateClipData(AudioScene.CreateClip("Hit", 0.5F), s_scene.m_sfxGroup);
                AudioClipData torchSfx = AudioScene.CreateClipData(AudioScene.CreateClip("Torch", 1.0F), s_scene.m_sfxGroup);
                // The hit clip lasts 0.5 s, so it has ended by the 1.5 s run below. The torch
                // plays as a loop.
                AutoRecycleAudioSource hit = GameplaySFXHelper.Instance.PlayOneShot(hitSfx, new Vector3(2.0F, 0.0F, 1.0F), Quaternion.identity);
                AutoRecycleAudioSource torch = GameplaySFXHelper.Instance.PlayLoop(torchSfx, new Vector3(-3.0F, 0.0F, 4.0F), Quaternion.identity);
                Print("World one-shot and loop", hit.AudioSource, torch.AudioSource);
                AudioScene.Run(1.5F);
                Print("1.5 s later: the one-shot is back in the pool, the loop goes on", hit.AudioSource, torch.AudioSource);
                GameplaySFXHelper.Instance.StopLoop(torch);
                // One frame passes before the torch is reported.
                AudioScene.Run(AudioScene.c_fFrameTime);
                Print("StopLoop", torch.AudioSource);

                AutoRecycleAudioSource click = UIAudio.PlayOneShot(AudioScene.CreateClipData(AudioScene.CreateClip("Click", 0.2F), s_scene.m_uiGroup));
                Print("UI click", click.AudioSource);

                // Pausing sets Time.timeScale to 0 and AudioListener.pause to true, then raises
                // the pause event.
                GameStateManager.SetGamePaused(true);
                AutoRecycleAudioSource pauseClick = UIAudio.PlayOneShot(AudioScene.CreateClipData(AudioScene.CreateClip("PauseMenuOpen", 0.5F), s_scene.m_uiGroup));
                // The pause sound lasts 0.5 s, so after 0.3 s it is still within its length.
                AudioScene.Run(0.3F);
                Print("Game paused 0.3 s: the music holds, the UI sound plays on", pauseClick.AudioSource);
                GameStateManager.SetGamePaused(false);
                AudioScene.Run(AudioScene.c_fFrameTime);
                Print("Game resumed");

                // Passing false means this is not a plain black transition, so the loading screen
                // counts as visible. Both fades raise their started and finished events at once,
                // which is why the prints follow without any Run.
                LoadingScreen.FadeToBlack(false);
                Print("Faded to the loading screen");
                LoadingScreen.FadeToScreen();
                Print("Faded back to the screen");

                AudioManager.Instance.SetNormalizedVolume(s_scene.m_musicGroup, 0.5F, false);
                Print("Music slider at 0.5");

                AudioManager.Instance.AudioGroupManager.Stop(townZone);
                AudioScene.Run(2.0F);
                Print("Town playlist stopped");
            }
        }

        private static void Print(string _strStep, params AudioSource[] _arSfxSources)
        {
            s_scene.m_mixer.GetFloat("Music_Volume", out float fMusicVolume);
            System.Console.WriteLine($"== {_strStep}: snapshot {s_scene.m_mixer.StandInCurrentSnapshot?.name}, Music_Volume {fMusicVolume:0.0} dB");
            // This finds every AudioSource under the group manager. Each one is labelled by its
            // index, so index 0 prints as "music A" and index 2 as "music C".
            AudioSource[] arMusicSources = AudioManager.Instance.AudioGroupManager.GetComponentsInChildren<AudioSource>();
            for (int i = 0; i < arMusicSources.Length; ++i)
            {
                PrintSource("music " + (char)('A' + i), arMusicSources[i]);
            }
            foreach (AudioSource audioSource in _arSfxSources)
            {
                PrintSource("sound effect", audioSource);
            }
        }

        private static void PrintSource(string _strKind, AudioSource _audioSource)
        {
            string strState = _audioSource.isPlaying ? $"plays {_audioSource.clip?.name} at {_audioSource.time:0.0} s, volume {_audioSource.volume:0.00}" : "silent";
            string strGroup = _audioSource.outputAudioMixerGroup?.name;
            // A source whose own object is inactive is marked as being in the pool, because
            // recycling deactivates it.
            System.Console.WriteLine($"   {_strKind} source on {_audioSource.name} ({strGroup}{(_audioSource.gameObject.activeSelf ? "" : ", in the pool")}): {strState}");
        }
    }
}
