/*
 * WPF user control for the main view. Model stores the presenter as the DataContext. Reading it
 * returns null unless the DataContext is an IMainPresenter. ClearDataContext clears it.
 */
namespace Updater.CoreModule.Views.Main
{
    using System.Windows.Controls;

    using Updater.CoreModule.Presenters.Main;
    using Updater.Infrastructure.Coverage;
    using Updater.Infrastructure.Presentation;

    [CoverageExclude]
    public partial class MainView : UserControl, IMainView
    {
        #region Constructors

        public MainView()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Properties

        public IPresenter Model
        {
            get { return DataContext as IMainPresenter; }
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
