/*
 * Drives the main update screen by holding the chosen update file and serial port in an
 * AppSettings object, which is loaded when the view loads and saved on every change. It fills the
 * port list from the serial port wrapper and checks the file, port and device before handing work
 * to the firmware update service. Progress events from that service then chain three writes in
 * order (boot, then ANT, then FPGA), each started when the one before reports completion. Their
 * percentages are folded into one overall progress value, and settings stay locked from the start
 * of an update until all three finish or one fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows.Input;
using Updater.CoreModule.Services;
using Updater.CoreModule.Views.Main;
using Updater.Infrastructure.Presentation;
using Updater.Infrastructure.Services;
using Updater.Infrastructure.Threading;

namespace Updater.CoreModule.Presenters.Main
{
    /// <summary>
    /// The main update presentater
    /// </summary>
    public class MainPresenter : PresenterBase<IMainView>, IMainPresenter
    {
        /// <summary>
        /// File extension of the update package
        /// </summary>
        private const string UPDATE_FILE_EXTENSION = "esg";

        /// <summary>
        /// Logging service
        /// </summary>
        private ILoggingService m_LoggingService;

        /// <summary>
        /// Alert service
        /// </summary>
        private readonly IAlert m_Alert;

        /// <summary>
        /// Serial port wrapper
        /// </summary>
        private readonly ISerialPortWrapper m_SerialPortWrapper;

        /// <summary>
        /// Firmware update service
        /// </summary>
        private readonly IFirmwareUpdateService m_FirmwareUpdateService;

        /// <summary>
        /// Application settings
        /// </summary>
        private readonly IAppSettingsService m_AppSettingsService;

        /// <summary>
        /// Dependency service
        /// </summary>
        private readonly IDependencyService m_DependencyService;

        /// <summary>
        /// Application setting
        /// </summary>
        private AppSettings m_AppSettings;

        #region Private Members

        /// <summary>
        /// Total number of files to be updated
        /// </summary>
        private readonly int m_TotalFileCount = 3;

        /// <summary>
        /// The number of files that have finished completion
        /// </summary>
        private int m_CompletedFileCount;

        /// <summary>
        /// Update file object
        /// </summary>
        private UpdateFile m_UpdateFile;

        #endregion Private Members

        /// <summary>
        /// Main presenter constructor
        /// </summary>
        public MainPresenter(IMainView view, ILoggingService loggingService, IAlert alert, ISerialPortWrapper serialPortWrapper, IFirmwareUpdateService firmwareUpdateService, IAppSettingsService appSettingsService, IDependencyService dependencyService)
        {
            // Every dependency is required, so a null one fails construction at once rather than
            // at first use.
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            if (loggingService == null)
            {
                throw new ArgumentNullException("loggingService");
            }
            if (alert == null)
            {
                throw new ArgumentNullException("alert");
            }
            if (serialPortWrapper == null)
            {
                throw new ArgumentNullException("serialPortWrapper");
            }
            if (firmwareUpdateService == null)
            {
                throw new ArgumentNullException("firmwareUpdateService");
            }
            if (appSettingsService == null)
            {
                throw new ArgumentNullException("appSettingsService");
            }
            if (dependencyService == null)
            {
                throw new ArgumentNullException("dependencyService");
            }

            m_LoggingService = loggingService;
            m_Alert = alert;
            m_SerialPortWrapper = serialPortWrapper;
            m_FirmwareUpdateService = firmwareUpdateService;
            m_AppSettingsService = appSettingsService;
            m_DependencyService = dependencyService;

            // The view is linked back to this presenter as its model, so the properties below are
            // what it reads.
            View = view;
            view.Model = this;

            OnSelectFileCommand = new ThreadedDelegateCommand(OnSelectFile);
            ComPorts = new ThreadSafeObservableCollection<string>();
            OnUpdateCommand = new ThreadedDelegateCommand(OnUpdate);
            OnRefreshCommand = new ThreadedDelegateCommand(OnRefresh);
            OnDebugCommand = new ThreadedDelegateCommand(null, null, OnDebug);
            CloseCommand = new ThreadedDelegateCommand(null, null, OnClose);

            /* Set public variables */
            CanChangeSettings = true;
            CanShowDebugWindow = true;
        }

        /// <summary>
        /// Close command hanlder
        /// </summary>
        private void OnClose()
        {
            // Nothing happens unless the user confirms.
            if (!m_Alert.Ask("Confirmation", "Do you want to close this window?"))
            {
                return;
            }

            // The exit is logged first because Environment.Exit ends the whole process with code
            // 0, not just this window.
            m_LoggingService.LogInfo(GetType(), "Application Exiting");

            // close the program
            Environment.Exit(0);
        }

        #region Model

        /// <summary>
        /// List of usable com ports
        /// </summary>
        public ObservableCollection<string> ComPorts { get; set; }

        /// <summary>
        /// Selected file path
        /// </summary>
        public string SelectedFilePath
        {
            get
            {
                // Before OnLoaded has loaded the settings there is no path to show, so an empty
                // string is returned.
                if (m_AppSettings == null)
                {
                    return "";
                }

                // An unset path yields the prompt text "Click to Select" instead of an empty
                // value, and OnUpdate reads that same text.
                if (String.IsNullOrEmpty(m_AppSettings.BinFilePathName))
                {
                    return "Click to Select";
                }
                
                return m_AppSettings.BinFilePathName;
            }
            set
            {
                // Requires OnLoaded to have run, since m_AppSettings is used without a null check,
                // and each assignment rewrites the whole settings file at once.
                m_AppSettings.BinFilePathName = value;
                m_AppSettingsService.SaveSettings(m_AppSettings);
                RaisePropertyChanged("SelectedFilePath");
            }
        }

        /// <summary>
        /// Selected comm port
        /// </summary>
        public string SelectedComPort
        {
            get
            {
                if (m_AppSettings == null)
                {
                    return "";
                }
                
                return m_AppSettings.ComPort;
            }
            set
            {
                // Same precondition as SelectedFilePath: settings must be loaded, and every
                // assignment saves them immediately.
                m_AppSettings.ComPort = value;
                m_AppSettingsService.SaveSettings(m_AppSettings);
                RaisePropertyChanged("SelectedComPort");
           }
        }

        /// <summary>
        /// Close command
        /// </summary>
        public ICommand CloseCommand { get; private set; }

        /// <summary>
        /// Select file command
        /// </summary>
        public ICommand OnSelectFileCommand { get; private set; }

        /// <summary>
        /// Update command
        /// </summary>
        public ICommand OnUpdateCommand { get; private set; }

        /// <summary>
        /// Refresh command
        /// </summary>
        public ICommand OnRefreshCommand { get; private set; }

        /// <summary>
        /// Debug command
        /// </summary>
        public ICommand OnDebugCommand { get; private set; }

        /// <summary>
        /// Current update progress
        /// </summary>
        public float CurrentProgress { get; set; }

        /// <summary>
        /// Current update message 
        /// </summary>
        public String UpdateMessage { get; set; }

        /// <summary>
        /// Can the settings be changed
        /// </summary>
        public bool CanChangeSettings { get; set; }

        /// <summary>
        ///  Can this window be shown?
        /// </summary>
        public bool CanShowDebugWindow { get; private set; }

        #endregion Model

        /// <summary>
        /// Perform the view appeared functionality
        /// </summary>
        public override void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            m_LoggingService.LogDebug(GetType(), "viewWillAppear fired on DisconnectedPresenter");

            // Settings must be loaded before OnRefresh, because the refresh compares each found
            // port with SelectedComPort, which reads from these settings.
            m_AppSettings = m_AppSettingsService.LoadSettings();

            // load files
            OnRefresh();

            // Subscribing here and unsubscribing in OnUnloaded ties progress handling to the
            // view's lifetime, so events raised while the view is unloaded do not reach this
            // presenter.
            m_FirmwareUpdateService.ProgressEvent += OnProgressUpdated;

            base.OnLoaded(sender, e);
        }

        /// <summary>
        /// Perform the view disappeared functionality
        /// </summary>
        public override void OnUnloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            m_FirmwareUpdateService.ProgressEvent -= OnProgressUpdated;

            base.OnUnloaded(sender, e);
        }

        /// <summary>
        /// Find any files available at the location
        /// </summary>
        private void OnRefresh()
        {
            // Raised first so the file box reflects settings that may have just been loaded.
            RaisePropertyChanged("SelectedFilePath");

            // The list is rebuilt from scratch on every refresh.
            ComPorts.Clear();
            foreach (var comPort in m_SerialPortWrapper.LoadCommPorts())
            {
                ComPorts.Add(comPort);

                // When the saved port is among those found, it is assigned again, which saves the
                // settings and notifies the view so the selection is re-applied to the refilled
                // list; a saved port that is no longer present stays in the settings unchanged.
                if (comPort == SelectedComPort)
                {
                    SelectedComPort = comPort;
                    RaisePropertyChanged("SelectedComPort");
                }
            }
        }

        private void OnUpdate()
        {
            // The checks run in order (file, extension, port, package validity, device
            // connection), and each failure shows an alert and returns before anything is written
            // to the device.
            if (string.IsNullOrEmpty(SelectedFilePath))
            {
                m_Alert.PresentAlert("Update File Required", "Please select a file to continue");
                return;
            }

            // The test is case-insensitive and checks only the ending, so "fw.ESG" passes, as does
            // "testesg" without a dot; with no file chosen, the getter's "Click to Select" text
            // fails here.
            if (!SelectedFilePath.ToUpperInvariant().EndsWith(UPDATE_FILE_EXTENSION.ToUpperInvariant()))
            {
                m_Alert.PresentAlert(String.Format("{0} file required", UPDATE_FILE_EXTENSION), String.Format("Please select an {0} file to continue", UPDATE_FILE_EXTENSION));
                return;
            }

            if (string.IsNullOrEmpty(SelectedComPort))
            {
                m_Alert.PresentAlert("Select a COMM port", "COMM port selection is required");
                return;
            }

            // The parsed package supplies BinFilePath here and AntFilepath and FpgaFilePath later
            // in OnProgressUpdated, so this field must stay set for the whole chain.
            m_UpdateFile = new UpdateFile(SelectedFilePath);
            if (!m_UpdateFile.IsFileValid())
            {
                m_Alert.PresentAlert("Invalid Update File", "The update file is invalid.  Please select another file and try again");
                return;
            }

            m_LoggingService.LogDebug(GetType(), "OnConnect Started");
            // ideally this will stay at 0, but just in case we will reset this here
            m_CompletedFileCount = 0;

            // The port is probed before any write, and if the probe fails, settings stay editable.
            var connected = m_FirmwareUpdateService.TestIsDeviceConnected(SelectedComPort);
            RaisePropertyChanged("CanUpdate");
            m_LoggingService.LogDebug(GetType(), "OnConnect Complete");

            if (!connected)
            {
                m_Alert.PresentAlert("Device Not Connnected", "The device could not be found, check your connection and try again");
                return;
            }

            // Settings are locked before the first write so the port and file cannot change
            // mid-chain; OnProgressUpdated unlocks them on error or after the last file.
            CanChangeSettings = false;
            RaisePropertyChanged("CanChangeSettings");
            // set public variables
            m_LoggingService.LogInfo(GetType(), String.Format("Update started {0}", Path.GetFileName(SelectedFilePath)));

            // Only the boot image is started here, with each byte verified; the ANT and FPGA
            // images are started from OnProgressUpdated as each earlier write completes.
            m_FirmwareUpdateService.StartUpdating(SelectedComPort, m_UpdateFile.BinFilePath, UpdateMode.VerifyEachByte, "Boot");

            m_Alert.PresentAlert("Update Started", "Your device will now be updated.  Do not disconnect or power off your device.");
        }
        
        /// <summary>
        /// Select file
        /// </summary>
        private void OnSelectFile()
        {
            // Filter in file-dialog form, as label and pattern pairs joined by "|", which gives
            // "ESG Files (*.esg)|*.esg|All Files (*.*)|*.*".
            var filter = String.Format("ESG Files (*.{0})|*.{0}|All Files (*.*)|*.*", UPDATE_FILE_EXTENSION);
            var selectedFile = m_Alert.SelectSingleFileWithExtension(String.Format(".{0}", UPDATE_FILE_EXTENSION), filter);
            // A cancelled selection returns null and clears the saved path, which then reads back
            // as "Click to Select".
            if (selectedFile == null)
            {
                SelectedFilePath = "";
                return;
            }

            SelectedFilePath = selectedFile;
            RaisePropertyChanged("SelectedFilePath");
        }

        #region Debug Handlers

        /// <summary>
        /// Show the debug window
        /// </summary>
        private void OnDebug()
        {
            // The flag is cleared here and never set back to true in this class, so the debug
            // command is offered once per presenter.
            CanShowDebugWindow = false;

            // display the debug window
            var debugWindow = m_DependencyService.Resolve<Windows.IDebugWindow>();
            var navigationController = m_DependencyService.Resolve<INavigationController>();
            navigationController.ShowDebugLog();
            debugWindow.ShowWindow();

            RaisePropertyChanged("CanShowDebugWindow");
        }

        #endregion Debug Handlers

        private void OnProgressUpdated(object sender, ProgressEventArgs e)
        {   
            // Each file gets 100 / 3 = 33 points (integer division), using the count from before
            // this event. For example, the second file at 60% gives (int)(20 + 33) + 1 = 54, and
            // the last file at 100% gives (int)(33.33 + 66) + 1 = 100.
            CurrentProgress = (int)(((double)e.PercentComplete / m_TotalFileCount) + ((100 / m_TotalFileCount) * m_CompletedFileCount)) + 1;

            UpdateMessage = e.Message;

            // An error only alerts; the count does not advance, so no later file is started, and
            // settings unlock further down.
            if (e.HasError)
            {
                // there was an error
                m_Alert.PresentAlert("Update Failed", "The update failed.  Verify your connection to the device, power the device off and back on and try again.");
            }
            else if (e.IsComplete && !e.HasError)
            {
                // Each success moves the chain on: a count of 1 starts ANT, 2 blocks the event's
                // thread for one second and then starts FPGA, and 3 reports success.
                m_CompletedFileCount++;
                if (m_CompletedFileCount == 1)
                {
                    // after the boot loader is complete update the ANT radio
                    m_FirmwareUpdateService.StartUpdating(SelectedComPort, m_UpdateFile.AntFilepath, UpdateMode.NoVerify, "ANT");
                }

                if (m_CompletedFileCount == 2)
                {
                    // after the ANT radio is complete update the FPGA
                    // sleep for a short period between updates
                    Thread.Sleep(1000);
                    m_FirmwareUpdateService.StartUpdating(SelectedComPort, m_UpdateFile.FpgaFilePath, UpdateMode.NoVerify, "FPGA");
                }

                // m_TotalFileCount is 3, so this is reached only after the FPGA write completes.
                if (m_CompletedFileCount == m_TotalFileCount)
                {
                    m_Alert.PresentAlert("Update Complete", "The update has completed successfully");
                }
            }

            // Settings unlock only when the last file completes or an error occurs; ordinary
            // progress ticks and the first two completions keep them locked.
            CanChangeSettings = (e.IsComplete && m_CompletedFileCount == m_TotalFileCount) || (e.HasError);
            RaisePropertyChanged("CanChangeSettings");

            // CurrentProgress and UpdateMessage have plain auto-setters, so the view learns of
            // changes only through these explicit notifications.
            RaisePropertyChanged("CurrentProgress");
            RaisePropertyChanged("UpdateMessage");
        }
    }
}
