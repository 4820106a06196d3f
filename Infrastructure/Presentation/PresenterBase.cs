/*
 * Gives presenters a typed view and property-change notification: setting View hooks the view's
 * Loaded and Unloaded events to the virtual handlers, and derived classes call
 * RaisePropertyChanged after changing a bound value.
 */
namespace Updater.Infrastructure.Presentation
{
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// Raises property changes for its view's bindings, and is told through OnLoaded and
    /// OnUnloaded when the view is loaded and unloaded once View is set.
    /// </summary>
    public abstract class PresenterBase<TView> : IPresenter<TView>, INotifyPropertyChanged
    {
        #region Fields

        private TView m_View;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        public TView View
        {
            get
            {
                return this.m_View;
            }

            protected set
            {
                // Handlers are only ever added here, so a view replaced by a later assignment
                // keeps its subscriptions; a view that is not a FrameworkElement is stored but
                // gets no load notifications.
                this.m_View = value;

                var element = value as FrameworkElement;
                if (element != null)
                {
                    element.Loaded += this.OnLoaded;
                    element.Unloaded += this.OnUnloaded;
                }
            }
        }

        #endregion

        #region Methods

        public virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        public virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps a subscriber that detaches on another thread from
            // making handler null between the check and the call.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
