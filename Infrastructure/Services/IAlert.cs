namespace Updater.Infrastructure.Services
{
    /// <summary>
    /// Asks and tells the user.
    /// </summary>
    public interface IAlert
    {
        /// <summary>
        /// True when the user answers yes.
        /// </summary>
        bool Ask(string title, string message);

        void PresentAlert(string title, string message);

        /// <summary>
        /// The chosen file's path, or null when cancelled.
        /// </summary>
        string SelectSingleFileWithExtension(string extension, string filter);
    }
}
