/*
 * Main window that, once its XAML controls exist, registers its mainRegion control with the region
 * manager under a fixed name.
 */
namespace Updater
{
    using System.Windows;

    using Microsoft.Practices.Composite.Regions;

    using Updater.Infrastructure.Coverage;
    using Updater.Infrastructure.Services;

    [CoverageExclude]
    public partial class ShellWindow : Window
    {
        #region Constructors

        /// <summary>
        /// MAIN_REGION is attached after InitializeComponent, where ShowMainView finds it by name.
        /// </summary>
        public ShellWindow(IDependencyService dependencyService)
        {
            // Creates the named controls, so mainRegion is set before it is attached below.
            this.InitializeComponent();

            var regionManager = dependencyService.Resolve<IRegionManager>();
            // RegionManager casts the target to ItemsControl, and reusing a name replaces the
            // earlier region.
            regionManager.AttachNewRegion(this.mainRegion, "MAIN_REGION");
        }

        #endregion
    }
}
