using System.Windows;
using Microsoft.Practices.Composite.Regions;
using Updater.CoreModule.Presenters.DebugLog;
using Updater.CoreModule.Presenters.Main;
using Updater.CoreModule.Views.DebugLog;
using Updater.Infrastructure.Services;
using Updater.CoreModule.Views.Main;
using Updater.CoreModule.Windows;

namespace Updater.CoreModule
{
    /// <summary>
    /// Opens and hides views. MainPresenter calls ShowDebugLog before showing the debug window
    /// itself.
    /// </summary>
    public interface INavigationController
    {
        /// <summary>
        /// Show the main view
        /// </summary>
        void ShowMainView();

        /// <summary>
        /// Show the debug log 
        /// </summary>
        void ShowDebugLog();

        /// <summary>
        /// Hide the debug window
        /// </summary>
        void HideDebug();
    }
}
