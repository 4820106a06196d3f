/*
 * Sets up the updater's core module. Initialize registers the presenters, services, views and
 * navigation controller with the dependency service, then resolves the navigation controller and
 * shows the main view. Both registration methods must run before that resolve, because the
 * controller and the main presenter it uses come from these registrations. The boolean passed to
 * Register varies per type and is forwarded unchanged.
 */
namespace Updater.CoreModule
{
    using System;

    using Microsoft.Practices.Composite.Modularity;

    using Updater.CoreModule.Presenters.DebugLog;
    using Updater.CoreModule.Presenters.Main;
    using Updater.CoreModule.Services;
    using Updater.CoreModule.Views.DebugLog;
    using Updater.CoreModule.Views.Main;
    using Updater.CoreModule.Windows;
    using Updater.Infrastructure.Services;

    [Module(ModuleName = "Tabula.CoreModule")]
    public class CoreModule : IModule
    {
        #region Fields

        private readonly IDependencyService m_DependencyService;
        /// <summary>
        /// Assigned only in Initialize, so it stays null until the module has been initialized.
        /// </summary>
        private INavigationController m_NavigationController;

        #endregion

        #region Constructors

        public CoreModule(IDependencyService dependencyService)
        {
            if (dependencyService == null)
            {
                throw new ArgumentNullException("dependencyService");
            }

            this.m_DependencyService = dependencyService;
        }

        #endregion

        #region Methods

        public void Initialize()
        {
            // Runs before the Resolve call below; INavigationController would not be registered
            // otherwise.
            this.RegisterDependencies();
            this.RegisterViews();

            this.m_NavigationController = this.m_DependencyService.Resolve<INavigationController>();
            this.m_NavigationController.ShowMainView();
        }

        private void RegisterViews()
        {
            this.m_DependencyService.Register<IMainView, MainView>(true);
            this.m_DependencyService.Register<IDebugWindow, DebugWindow>(true);
            this.m_DependencyService.Register<IDebugLogView, DebugLogView>(false);
        }

        private void RegisterDependencies()
        {
            this.m_DependencyService.Register<IMainPresenter, MainPresenter>(true);
            this.m_DependencyService.Register<IDebugLogPresenter, DebugLogPresenter>(true);
            this.m_DependencyService.Register<ILoggingService, VisualLog4NetService>(true);
            this.m_DependencyService.Register<INavigationController, NavigationController>(true);
            this.m_DependencyService.Register<ISerialPortWrapper, SerialPortWrapper>(true);
            // Unlike every other service here, FirmwareUpdateService is registered with false.
            this.m_DependencyService.Register<IFirmwareUpdateService, FirmwareUpdateService>(false);
            this.m_DependencyService.Register<IAppSettingsService, AppSettingsService>(true);
        }

        #endregion
    }
}
