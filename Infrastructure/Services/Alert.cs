namespace Updater.Infrastructure.Services
{
    using System.Windows;

    using Microsoft.Win32;

    using Updater.Infrastructure.Coverage;

    /// <summary>
    /// Message boxes and an open-file dialog. The commands call it from worker threads, so each
    /// call runs on the application's dispatcher.
    /// </summary>
    [CoverageExclude]
    public class Alert : IAlert
    {
        #region Methods

        public bool Ask(string title, string message)
        {
            return Application.Current.Dispatcher.Invoke(
                () => MessageBox.Show(message, title, MessageBoxButton.YesNo) == MessageBoxResult.Yes);
        }

        public void PresentAlert(string title, string message)
        {
            Application.Current.Dispatcher.Invoke(() => MessageBox.Show(message, title));
        }

        public string SelectSingleFileWithExtension(string extension, string filter)
        {
            return Application.Current.Dispatcher.Invoke(
                () =>
                {
                    var dialog = new OpenFileDialog { DefaultExt = extension, Filter = filter };
                    return dialog.ShowDialog() == true ? dialog.FileName : null;
                });
        }

        #endregion
    }
}
