/*
 * Starts the application in a fixed order. log4net is configured before anything logs, the shared
 * services are registered, and the shell window is built with the dependency service and shown.
 * CoreModule is resolved and initialized only after that.
 */
namespace Updater
{
    using System.Windows;

    using log4net.Config;

    using Microsoft.Practices.Composite.Regions;

    using Tabula.PresentationInfrastructure.Services;

    using Updater.Infrastructure.Coverage;
    using Updater.Infrastructure.Services;

    /// <summary>
    /// Configures log4net, registers the shared services, shows the shell and loads CoreModule.
    /// </summary>
    [CoverageExclude]
    public partial class App : Application
    {
        #region Methods

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            XmlConfigurator.Configure();

            var dependencyService = new DependencyService();
            // Registered as shared, so every class resolved with an IRegionManager argument,
            // NavigationService included, gets the same manager.
            dependencyService.Register<IRegionManager, RegionManager>(true);
            dependencyService.Register<INavigationService, NavigationService>(true);
            dependencyService.Register<IAlert, Alert>(true);

            this.MainWindow = new ShellWindow(dependencyService);
            this.MainWindow.Show();

            dependencyService.Resolve<CoreModule.CoreModule>().Initialize();
        }

        #endregion
    }
}
