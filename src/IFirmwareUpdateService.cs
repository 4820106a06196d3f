using System;
using Updater.Infrastructure.Services;

namespace Updater.CoreModule
{
    /// <summary>
    /// This class is here to handle the management of the ESG bs
    /// </summary>
    public interface IFirmwareUpdateService
    {
        /// <summary>
        /// Test to see if a device is connected.
        /// </summary>
        /// <param name="commPort">comm port to connect to</param>
        /// <returns>true if the device is connected</returns>
        bool TestIsDeviceConnected(string commPort);

        /// <summary>
        /// Trigger a firmware update
        /// </summary>
        void StartUpdating(string commPort, string firmwareFilePath, UpdateMode updateMode, string name);

        /// <summary>
        /// Is the updater currently in progress?
        /// </summary>
        bool IsUpdating { get; }

        /// <summary>
        /// Update event
        /// </summary>
        event EventHandler<ProgressEventArgs> ProgressEvent;
    }
}
