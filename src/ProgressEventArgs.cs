/*
 * Carries one progress report raised by FirmwareUpdateService: the percent done, a message, and
 * whether the update finished or failed.
 */
namespace Updater.CoreModule
{
    using System;

    public class ProgressEventArgs : EventArgs
    {
        #region Properties

        public int PercentComplete { get; set; }

        public string Message { get; set; }

        public bool IsComplete { get; set; }

        public bool HasError { get; set; }

        #endregion
    }
}
