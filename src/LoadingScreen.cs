namespace ELLEDEX.LoadingScreenSystem
{
    /// <summary>
    /// Fades to black and back to the screen, raising OnFadeStarted, then OnFadeFinished. A fade
    /// to black shows the loading screen unless it is a plain black transition.
    /// </summary>
    public static class LoadingScreen
    {
        public enum LoadingScreenState
        {
            FadeToBlack,
            FadeToScreen
        }

        public delegate void FadeEvent(LoadingScreenState _eLoadingScreenState);
        public static event FadeEvent OnFadeStarted;
        public static event FadeEvent OnFadeFinished;

        /// <summary>
        /// Visible from the end of a fade to black that is not a black transition until the fade
        /// back to the screen.
        /// </summary>
        public static bool bLoadingScreenVisible
        {
            get { return s_bLoadingScreenVisible; }
        }

        /// <summary>
        /// Whether the last fade to black was a plain black transition; it holds through the fade
        /// back to the screen.
        /// </summary>
        public static bool s_bBlackTransition = false;

        public static void FadeToBlack(bool _bBlackTransition)
        {
            s_bBlackTransition = _bBlackTransition;
            OnFadeStarted?.Invoke(LoadingScreenState.FadeToBlack);
            s_bLoadingScreenVisible = !_bBlackTransition;
            OnFadeFinished?.Invoke(LoadingScreenState.FadeToBlack);
        }

        public static void FadeToScreen()
        {
            OnFadeStarted?.Invoke(LoadingScreenState.FadeToScreen);
            s_bLoadingScreenVisible = false;
            OnFadeFinished?.Invoke(LoadingScreenState.FadeToScreen);
        }

        private static bool s_bLoadingScreenVisible = false;
    }
}
