namespace Updater.Infrastructure.Threading
{
    using System.Collections.ObjectModel;
    using System.Threading;

    /// <summary>
    /// Adds, inserts and clears on the thread that created the collection, so a bound view is
    /// told of the change on its own thread.
    /// </summary>
    public class ThreadSafeObservableCollection<T> : ObservableCollection<T>
    {
        #region Fields

        private readonly SynchronizationContext m_Context = SynchronizationContext.Current;

        #endregion

        #region Methods

        protected override void InsertItem(int index, T item)
        {
            this.OnCreatorThread(state => base.InsertItem(index, item));
        }

        protected override void ClearItems()
        {
            this.OnCreatorThread(state => base.ClearItems());
        }

        private void OnCreatorThread(SendOrPostCallback change)
        {
            if (this.m_Context == null)
            {
                change(null);
            }
            else
            {
                this.m_Context.Send(change, null);
            }
        }

        #endregion
    }
}
