using Updater.CoreModule.Views.DebugLog;
using Updater.Infrastructure.Presentation;
using Updater.Infrastructure.Threading;
using System;
using Updater.Infrastructure.Services;

namespace Updater.CoreModule.Presenters.DebugLog
{
    /// <summary>
    /// Log debugging messages
    /// </summary>
    public class DebugLogPresenter : PresenterBase<IDebugLogView>, IDebugLogPresenter
    {
        /// <summary>
        /// Create Debug Log View Presenter
        /// </summary>
        public DebugLogPresenter(IDebugLogView view)
        {
            // The view is required because the constructor assigns itself as the view's model.
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            View = view;
            view.Model = this;

            OnClearCommand = new ThreadedDelegateCommand(null, null, OnClear);
            LogEntries = new ThreadSafeObservableCollection<string>();
        }

        #region Public Commands

        /// <summary>
        /// Clear logs command
        /// </summary>
        public System.Windows.Input.ICommand OnClearCommand { get; private set; }

        #endregion Public Commands

        #region Model

        /// <summary>
        /// Log Entries
        /// </summary>
        public ThreadSafeObservableCollection<string> LogEntries { get; set; }

        /// <summary>
        /// Catch logging events and print to the display log
        /// </summary>
        public void OnLogText(string text)
        {
            // Inserting at index 0 keeps the newest entry at the top.
            LogEntries.Insert(0, text);
            RaisePropertyChanged("LogEntries");
        }

        #endregion Model

        #region Private Command Handlers

        /// <summary>
        /// Clear the logs that are being presented
        /// </summary>
        void OnClear()
        {
            // This only empties the displayed list; it has no effect on any other log output.
            LogEntries.Clear();
            RaisePropertyChanged("LogEntries");
        }

        #endregion Private Command Handlers
    }
}
