using UnityEngine;

namespace ELLEDEX.GameState
{
    /// <summary>
    /// Pauses and resumes the game: time and the audio listener stop while paused, and the
    /// listeners of GamePauseStateChangedEvent are told of each change.
    /// </summary>
    public static class GameStateManager
    {
        public delegate void GamePauseStateChanged(bool _bPaused);
        public static event GamePauseStateChanged GamePauseStateChangedEvent;

        public static bool bGamePaused
        {
            get { return s_bGamePaused; }
        }

        public static void SetGamePaused(bool _bPaused)
        {
            if (s_bGamePaused == _bPaused)
            {
                return;
            }

            s_bGamePaused = _bPaused;
            Time.timeScale = _bPaused ? 0.0F : 1.0F;
            AudioListener.pause = _bPaused;
            GamePauseStateChangedEvent?.Invoke(_bPaused);
        }

        private static bool s_bGamePaused = false;
    }
}
