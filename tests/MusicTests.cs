using System.Linq;
using ELLEDEX.Audio.Example;
using ELLEDEX.GameState;
using UnityEngine;
using Xunit;

namespace ELLEDEX.Audio.Tests
{
    public class MusicTests
    {
        private static AudioPlaylist.ClipData Clip(string _strName, float _fSeconds, float _fVolume = 1.0F, float _fCrossfadeTime = 0.0F)
        {
            return AudioScene.CreatePlaylistClip(AudioScene.CreateClip(_strName, _fSeconds), _fVolume, _fCrossfadeTime);
        }

        /// <summary>
        /// This returns every AudioSource under the group manager for all zone groups, two per
        /// player, in creation order. Indexes in the tests rely on that order.
        /// </summary>
        private static AudioSource[] Play(AudioZoneGroup _group, AudioPlaylist _playlist, bool _bPauseAfterFadeOut = false)
        {
            AudioManager.Instance.AudioGroupManager.Play(_group, _playlist, false, false, _bPauseAfterFadeOut);
            return AudioManager.Instance.AudioGroupManager.GetComponentsInChildren<AudioSource>();
        }

        [Fact]
        public void PlaylistFadesInTheIntroThenCrossfadesToTheListOnTheOtherSourceAndStopFadesOut()
        {
            using AudioScene scene = Started.Scene();
            AudioZoneGroup town = AudioScene.CreateZoneGroup("Town", scene.m_musicGroup);
            AudioPlaylist.ClipData intro = Clip("Intro", 3.0F, 0.8F, 1.0F);
            AudioSource[] arSources = Play(town, AudioScene.CreatePlaylist(intro, Clip("Day", 3.0F, 0.5F, 1.0F), Clip("Night", 3.0F, 0.5F, 1.0F)));
            // Each player has two sources and alternates between them to crossfade.
            Assert.Equal(2, arSources.Length);
            Assert.All(arSources, s => Assert.Same(scene.m_musicGroup, s.outputAudioMixerGroup));

            // The intro fades in over its 1 s crossfade time. It is part way at 0.5 s and at its
            // 0.8 volume by 1.5 s.
            AudioScene.Run(0.5F);
            Assert.Same(intro.AudioClip, arSources[0].clip);
            Assert.InRange(arSources[0].volume, 0.1F, 0.7F);
            AudioScene.Run(1.0F);
            Assert.Equal(0.8F, arSources[0].volume);
            Assert.False(arSources[1].isPlaying);

            // The 3 s intro with a 1 s crossfade overlaps the next clip from about 2 s to 3 s. At
            // 2.5 s both sources play.
            AudioScene.Run(1.0F);
            Assert.True(arSources[0].isPlaying && arSources[1].isPlaying);
            Assert.InRange(arSources[0].volume, 0.1F, 0.7F);
            // After the intro the next clip comes from the list, never the intro again.
            Assert.NotSame(intro.AudioClip, arSources[1].clip);
            AudioScene.Run(1.0F);
            Assert.False(arSources[0].isPlaying);
            Assert.Equal(0.5F, arSources[1].volume);

            AudioManager.Instance.AudioGroupManager.Stop(town);
            // Stop fades out; 1.5 s covers the 1 s fade.
            AudioScene.Run(1.5F);
            Assert.False(arSources[0].isPlaying || arSources[1].isPlaying);
        }

        [Fact]
        public void PlayerWaitsOutAClipsPauseAfterItAndTheNextClipsFadeInOffset()
        {
            using AudioScene scene = Started.Scene();
            AudioPlaylist.ClipData day = Clip("Day", 1.0F);
            AudioPlaylist.ClipData night = Clip("Night", 1.0F);
            StandIn.SetField(day, "m_fPauseAfterClip", 1.0F);
            StandIn.SetField(night, "m_fFadeInOffset", 0.5F);
            // A null intro starts the playlist directly on the list.
            AudioSource[] arSources = Play(AudioScene.CreateZoneGroup("Town", scene.m_musicGroup), AudioScene.CreatePlaylist(null, day, night));

            // Day runs 0 to 1 s, then its 1 s pause runs to 2 s, then night's 0.5 s offset runs to
            // about 2.5 s. So nothing plays at 2.0 s and night plays at 2.8 s.
            AudioScene.Run(0.8F);
            Assert.True(arSources[0].isPlaying);
            AudioScene.Run(1.2F);
            Assert.False(arSources[0].isPlaying || arSources[1].isPlaying);
            AudioScene.Run(0.8F);
            Assert.True(arSources[1].isPlaying);
            Assert.Same(night.AudioClip, arSources[1].clip);
        }

        [Fact]
        public void EachZoneGroupGetsItsOwnRoutedPlayerAndALaterPlaylistReplacesTheFirst()
        {
            using AudioScene scene = Started.Scene();
            AudioZoneGroup town = AudioScene.CreateZoneGroup("Town", scene.m_musicGroup);
            AudioZoneGroup forest = AudioScene.CreateZoneGroup("Forest", scene.m_ambienceGroup);
            AudioPlaylist.ClipData fanfare = Clip("Fanfare", 5.0F);
            Play(town, AudioScene.CreatePlaylist(null, Clip("Day", 5.0F)));
            AudioSource[] arSources = Play(forest, AudioScene.CreatePlaylist(null, Clip("Birds", 5.0F)));
            // Two sources per zone group; the fourth belongs to the forest player and is routed to
            // the ambience group.
            Assert.Equal(4, arSources.Length);
            Assert.Same(scene.m_ambienceGroup, arSources[3].outputAudioMixerGroup);

            AudioScene.Run(1.0F);
            // Playing on the same zone group reuses its player, so the source count stays at 4.
            // The new clip goes to that player's other source.
            Play(town, AudioScene.CreatePlaylist(null, fanfare));
            AudioScene.Run(0.5F);
            Assert.Equal(4, AudioManager.Instance.AudioGroupManager.GetComponentsInChildren<AudioSource>().Length);
            Assert.Same(fanfare.AudioClip, arSources[1].clip);
            Assert.True(arSources[1].isPlaying);
        }

        [Fact]
        public void StopWithPauseAfterFadeOutResumesTheSameClipWhileAPlainStopStartsOver()
        {
            using AudioScene scene = Started.Scene();
            AudioZoneGroup town = AudioScene.CreateZoneGroup("Town", scene.m_musicGroup);
            AudioPlaylist.ClipData day = Clip("Day", 10.0F, 1.0F, 1.0F);
            AudioPlaylist playlist = AudioScene.CreatePlaylist(null, day, Clip("Night", 10.0F, 1.0F, 1.0F));
            AudioSource[] arSources = Play(town, playlist, true);
            AudioScene.Run(3.0F);
            AudioManager.Instance.AudioGroupManager.Stop(town);
            AudioScene.Run(1.5F);
            float fPausedTime = arSources[0].time;
            Assert.False(arSources[0].isPlaying);
            // The clip keeps advancing during the 1 s fade-out after the stop at 3 s, so it pauses
            // near 4 s.
            Assert.InRange(fPausedTime, 3.5F, 4.5F);

            // With pause-after-fade-out, replaying the same playlist resumes the paused clip from
            // its paused time.
            Play(town, playlist, true);
            AudioScene.Run(0.5F);
            Assert.Same(day.AudioClip, arSources[0].clip);
            Assert.InRange(arSources[0].time, fPausedTime + 0.4F, fPausedTime + 0.6F);

            // A plain play and stop discards the paused position, so the next play starts the
            // first clip from zero.
            Play(town, playlist);
            AudioManager.Instance.AudioGroupManager.Stop(town);
            AudioScene.Run(1.5F);
            Play(town, playlist);
            AudioScene.Run(0.5F);
            Assert.Same(day.AudioClip, arSources[1].clip);
            Assert.InRange(arSources[1].time, 0.4F, 0.6F);
        }

        [Fact]
        public void PlaylistThatPlaysWhileGamePausedIgnoresTheListenerPause()
        {
            using AudioScene scene = Started.Scene();
            AudioSource[] arSources = Play(AudioScene.CreateZoneGroup("Town", scene.m_musicGroup), AudioScene.CreatePlaylist(null, Clip("Day", 5.0F)));
            AudioPlaylist menuPlaylist = AudioScene.CreatePlaylist(null, Clip("Menu", 5.0F, 1.0F, 0.5F));
            StandIn.SetField(menuPlaylist, "m_bPlayWhileGamePaused", true);

            AudioScene.Run(0.5F);
            GameStateManager.SetGamePaused(true);
            // The slice skips the two town sources that come first in the returned array.
            AudioSource[] arMenuSources = Play(AudioScene.CreateZoneGroup("Menu", scene.m_uiGroup), menuPlaylist)[2..];
            AudioScene.Run(1.0F);
            // The game pause holds the town clip near 0.5 s. The menu playlist keeps running and
            // is at full volume after its 0.5 s crossfade.
            Assert.InRange(arSources[0].time, 0.4F, 0.6F);
            Assert.InRange(arMenuSources[0].time, 0.9F, 1.1F);
            Assert.Equal(1.0F, arMenuSources[0].volume);
        }

        [Fact]
        public void NextClipIsTheIntroOnceThenTheListInOrderLoopedOrShuffledWithoutRepeats()
        {
            AudioPlaylist.ClipData intro = Clip("Intro", 1.0F);
            AudioPlaylist.ClipData[] arClips = { Clip("A", 1.0F), Clip("B", 1.0F), Clip("C", 1.0F) };
            AudioPlaylist withIntro = AudioScene.CreatePlaylist(intro, arClips);
            AudioPlaylist withoutIntro = AudioScene.CreatePlaylist(null, arClips);

            // An index of -1 means nothing has played yet, and only then is the intro returned.
            int iClip = -1;
            Assert.Same(intro, withIntro.GetNextAudioClip(ref iClip, false, true));
            // With the last argument true, the index does not move once the intro is done, so the
            // first list clip comes back again.
            Assert.Same(arClips[0], withIntro.GetNextAudioClip(ref iClip, false, true));
            Assert.Same(arClips[0], withIntro.GetNextAudioClip(ref iClip, false, true));

            iClip = -1;
            // In order, the list wraps from the last clip to the first and the intro is not
            // repeated.
            Assert.Equal(new[] { intro, arClips[0], arClips[1], arClips[2], arClips[0] },
                new[] { 0, 1, 2, 3, 4 }.Select(_ => withIntro.GetNextAudioClip(ref iClip, false, false)));

            // Shuffled picks never repeat the previous index and always index into the list.
            for (int i = 0; i < 30; ++i)
            {
                int iPreviousClip = iClip;
                AudioPlaylist.ClipData clip = withoutIntro.GetNextAudioClip(ref iClip, true, false);
                Assert.NotEqual(iPreviousClip, iClip);
                Assert.Same(arClips[iClip], clip);
            }
            // Indices outside the list, 3 here or -1, give null.
            Assert.Null(withoutIntro.GetAudioClip(3));
            Assert.Null(withoutIntro.GetAudioClip(-1));
        }
    }
}
