/*
 * A movable window that hosts two regions. The constructor resolves the region manager and
 * attaches toolbarRegion as DEBUG_TOOLBAR_REGION and mainRegion as DEBUG_REGION, which
 * NavigationController.ShowDebugLog fills. ShowWindow and HideWindow keep Shown in step with
 * visibility.
 */
using System.Windows.Input;

namespace Updater.CoreModule.Windows
{
    using System.Windows;

    using Microsoft.Practices.Composite.Regions;

    using Updater.CoreModule.Views.DebugLog;
    using Updater.CoreModule.Views.Main;
    using Updater.Infrastructure.Coverage;
    using Updater.Infrastructure.Services;

    [CoverageExclude]
    public partial class DebugWindow : Window, IDebugWindow
    {
        #region Fields

        private readonly IDependencyService m_DependencyService;

        #endregion

        #region Constructors

        public DebugWindow(IDependencyService dependencyService)
        {
            this.DependencyService = dependencyService;

            this.m_DependencyService = dependencyService;
            // Must run before the regions are attached, because it creates toolbarRegion and
            // mainRegion.
            this.InitializeComponent();

            var regionManager = this.m_DependencyService.Resolve<IRegionManager>();
            regionManager.AttachNewRegion(this.toolbarRegion, "DEBUG_TOOLBAR_REGION");
            regionManager.AttachNewRegion(this.mainRegion, "DEBUG_REGION");
        }

        #endregion

        #region Properties

        public IDependencyService DependencyService { get; set; }

        public bool Shown { get; private set; }

        public void ShowWindow()
        {
            this.Shown = true;
            this.Show();
        }

        public void HideWindow()
        {
            this.Shown = false;
            // Hide keeps the window alive so ShowWindow can show it again; a closed WPF window
            // cannot be shown again.
            this.Hide();
        }

        #endregion

        #region Methods

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Added on load, so pressing the left mouse button anywhere on the window starts a drag
            // move. DragMove throws for any other button.
            this.MouseDown += (source, args) => { if (args.ChangedButton == MouseButton.Left) DragMove(); };
        }

        #endregion
    }
}
