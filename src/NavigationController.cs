/*
 * Turns navigation requests into region changes. Each Show method resolves a presenter from the
 * dependency service and passes that presenter's View to the navigation service under a fixed
 * region name. HideDebug works on the debug window directly instead. The constructor rejects a
 * null navigation service or a null dependency service, so both fields are set from then on.
 */
namespace Updater.CoreModule
{
    using System;

    using Updater.CoreModule.Presenters.DebugLog;
    using Updater.CoreModule.Presenters.Main;
    using Updater.CoreModule.Windows;
    using Tabula.PresentationInfrastructure.Services;
    using Updater.Infrastructure.Services;

    public class NavigationController : INavigationController
    {
        #region Fields

        private INavigationService m_NavigationService;
        private IDependencyService m_DependencyService;

        #endregion

        #region Constructors

        public NavigationController(INavigationService navigationService, IDependencyService dependencyService)
        {
            if (navigationService == null)
            {
                throw new ArgumentNullException("navigationService");
            }

            if (dependencyService == null)
            {
                throw new ArgumentNullException("dependencyService");
            }

            this.m_NavigationService = navigationService;
            this.m_DependencyService = dependencyService;
        }

        #endregion

        #region Methods

        public void ShowMainView()
        {
            var mainPresenter = this.m_DependencyService.Resolve<IMainPresenter>();
            // The presenter is resolved again on every call, and its View is what gets placed in
            // the region.
            this.m_NavigationService.ChangeView(mainPresenter.View, "MAIN_REGION");
        }

        public void ShowDebugLog()
        {
            var debugLogPresenter = this.m_DependencyService.Resolve<IDebugLogPresenter>();
            // DEBUG_REGION is the name that DebugWindow's constructor attaches to that window's
            // main region.
            this.m_NavigationService.ChangeView(debugLogPresenter.View, "DEBUG_REGION");
        }

        /// <summary>
        /// Hides the one shared debug window that MainPresenter showed.
        /// </summary>
        public void HideDebug()
        {
            this.m_DependencyService.Resolve<IDebugWindow>().HideWindow();
        }

        #endregion
    }
}
