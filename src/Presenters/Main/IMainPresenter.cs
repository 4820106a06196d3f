using System.Collections.ObjectModel;
using System.Windows.Input;
using Updater.CoreModule.Views.Main;
using Updater.Infrastructure.Presentation;

namespace Updater.CoreModule.Presenters.Main
{
    /// <summary>
    /// The contract the main view binds to. CanChangeSettings is false while an update runs.
    /// Setting SelectedFilePath or SelectedComPort persists the value right away in MainPresenter,
    /// which needs its settings loaded first.
    /// </summary>
    public interface IMainPresenter : IPresenter<IMainView>
    {
        /// <summary>
        /// Can the user change settings?
        /// </summary>
        bool CanChangeSettings { get; }

        /// <summary>
        /// Currently Selected File
        /// </summary>
        string SelectedFilePath { get; set; }

        /// <summary>
        /// Currently Selected Com Port
        /// </summary>
        string SelectedComPort { get; set; }

        /// <summary>
        /// Get the current progress
        /// </summary>
        float CurrentProgress { get; }

        /// <summary>
        ///  Can this window be shown?
        /// </summary>
        bool CanShowDebugWindow { get; }

        /// <summary>
        /// The list of available com ports
        /// </summary>
        ObservableCollection<string> ComPorts { get; }

        /// <summary>
        /// Select the update file
        /// </summary>
        ICommand OnSelectFileCommand { get; }

        /// <summary>
        /// Update Command
        /// </summary>
        ICommand OnUpdateCommand { get; }

        /// <summary>
        /// Refresh Command
        /// </summary>
        ICommand OnRefreshCommand { get; }

        /// <summary>
        /// Debug Command
        /// </summary>
        ICommand OnDebugCommand { get; }
    }
}
