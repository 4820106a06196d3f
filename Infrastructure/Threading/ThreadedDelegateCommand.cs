/*
 * Implements a WPF command whose work is split in two. Execute first runs the UI action
 * synchronously, then queues the background action on the thread pool and returns without waiting
 * for it. Whether the command is available comes from an optional predicate.
 */
namespace Updater.Infrastructure.Threading
{
    using System;
    using System.Threading;
    using System.Windows.Input;

    /// <summary>
    /// Runs its background action on a worker thread and its UI action on the calling thread.
    /// </summary>
    public class ThreadedDelegateCommand : ICommand
    {
        #region Fields

        private readonly Action m_BackgroundAction;

        private readonly Func<bool> m_CanExecute;

        private readonly Action m_UiAction;

        #endregion

        #region Constructors

        public ThreadedDelegateCommand(Action backgroundAction)
            : this(backgroundAction, null, null)
        {
        }

        public ThreadedDelegateCommand(Action backgroundAction, Func<bool> canExecute, Action uiAction)
        {
            this.m_BackgroundAction = backgroundAction;
            this.m_CanExecute = canExecute;
            this.m_UiAction = uiAction;
        }

        #endregion

        #region Events

        /// <summary>
        /// Subscribers are attached to CommandManager.RequerySuggested, not to a field of this
        /// class, so CanExecute is checked again whenever WPF suggests a requery, for example after
        /// input or focus changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        #endregion

        #region Methods

        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled.
            return this.m_CanExecute == null || this.m_CanExecute();
        }

        public void Execute(object parameter)
        {
            if (this.m_UiAction != null)
            {
                this.m_UiAction();
            }

            if (this.m_BackgroundAction != null)
            {
                ThreadPool.QueueUserWorkItem(state => this.m_BackgroundAction());
            }
        }

        #endregion
    }
}
