/*
 * Keeps one playlist player per zone group and routes play and stop requests to it. Each player is
 * created from a prefab as a child of this object the first time its group plays. Players are
 * never removed here, so each group reuses the same player afterwards. Stop on a group that has
 * never played does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELLEDEX.Audio
{
    public class AudioGroupManager : MonoBehaviour
    {
        /// <summary>
        /// Filled lazily by Play; a group that has never played has no entry.
        /// </summary>
        private Dictionary<AudioZoneGroup, AudioPlaylistPlayer> m_dictPlaylistPlayers = new Dictionary<AudioZoneGroup, AudioPlaylistPlayer>();
        [SerializeField]
        private AudioPlaylistPlayer p_player;

        public void Play(AudioZoneGroup _group, AudioPlaylist _playlist, bool _bShuffle, bool _bLoop, bool _bPauseAfterFadeOut)
        {
            AudioPlaylistPlayer playlistPlayer;
            if (!m_dictPlaylistPlayers.TryGetValue(_group, out playlistPlayer))
            {
                // Clones the prefab under this transform and appends the group's name, so each
                // group's player can be told apart in the hierarchy.
                playlistPlayer = Instantiate(p_player, transform);
                playlistPlayer.name += "_"+_group.m_strName;
                // The zone group is set before the player goes into the dictionary and before its
                // first Play call.
                playlistPlayer.SetAudioZoneGroup(_group);
                m_dictPlaylistPlayers.Add(_group, playlistPlayer);
            }

            playlistPlayer.Play(_playlist, _bShuffle, _bLoop, _bPauseAfterFadeOut);
        }

        public void Stop(AudioZoneGroup _group)
        {
            AudioPlaylistPlayer playlistPlayer;
            if ( m_dictPlaylistPlayers.TryGetValue(_group, out playlistPlayer))
            {
                playlistPlayer.Stop();
            }
        }
    }
}
