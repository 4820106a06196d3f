namespace Updater.CoreModule.Windows
{
    /// <summary>
    /// This is the debug window interface/contract
    /// </summary>
    public interface IDebugWindow
    {
        /// <summary>
        /// Show the debug window
        /// </summary>
        void ShowWindow();

        /// <summary>
        /// Hide the debug window
        /// </summary>
        void HideWindow();

        /// <summary>
        /// Indicates whether or not the window is currently on the screen
        /// </summary>
        bool Shown { get; }
    }
}
