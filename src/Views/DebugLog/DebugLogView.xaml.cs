/*
 * WPF user control for the debug log. Model stores the presenter as the DataContext so bindings
 * can see it. Reading Model returns null unless the DataContext is an IDebugLogPresenter.
 * ClearDataContext sets it to null.
 */
namespace Updater.CoreModule.Views.DebugLog
{
    using System.Windows.Controls;
    using Updater.CoreModule.Presenters.DebugLog;
    using Updater.Infrastructure.Coverage;
    using Updater.Infrastructure.Presentation;

    [CoverageExclude]
    public partial class DebugLogView : UserControl, IDebugLogView
    {
        #region Constructors

        public DebugLogView()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Properties

        public IPresenter Model
        {
            get { return DataContext as IDebugLogPresenter; }
            set { DataContext = value; }
        }

        #endregion

        #region Methods

        public void ClearDataContext()
        {
            this.Model = null;
        }

        #endregion
    }
}
