using Updater.CoreModule.Views.DebugLog;
using Updater.Infrastructure.Presentation;
using System.Windows.Input;
using Updater.Infrastructure.Threading;

namespace Updater.CoreModule.Presenters.DebugLog
{
    /// <summary>
    /// Send log data to the debug log board
    /// </summary>
    public interface IDebugLogPresenter : IPresenter<IDebugLogView>
    {
        /// <summary>
        /// Clear the debug logs
        /// </summary>
        ICommand OnClearCommand { get; }

        /// <summary>
        /// List of all of the recent log entries
        /// </summary>
        ThreadSafeObservableCollection<string> LogEntries { get; }

        /// <summary>
        /// Catch logging events and print to the display log
        /// </summary>
        void OnLogText(string text);
    }
}
