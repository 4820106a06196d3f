/*
 * Uploads a firmware file to a device over a serial port and reports progress through
 * ProgressEvent. StartUpdating stores the port, file and name in fields, then runs one of two
 * DoWork handlers on a BackgroundWorker. One handler sends the file in blocks at 115200 baud. The
 * other sends it byte by byte at 9600 baud, waits for each byte's echo, then reopens the port at
 * 115200. On success, both handlers end in WaitForPass. It polls until the received text ends with
 * "PASS" or the timeout passes, releases the port and raises the final event. The serial receive
 * handlers and the polling worker share state only through fields.
 */
namespace Updater.CoreModule.Services
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.IO.Ports;
    using System.Text;
    using System.Threading;

    using Updater.Infrastructure.Services;

    public class FirmwareUpdateService : IFirmwareUpdateService
    {
        #region Fields

        /// <summary>
        /// Milliseconds. Used as the serial read and write timeout and also as the length of
        /// WaitForPass's wait, 10 s.
        /// </summary>
        private readonly int m_MaxWaitForPass = 10000;

        /// <summary>
        /// Set by either receive handler when the accumulated text ends with "PASS". WaitForPass
        /// clears it before it starts waiting.
        /// </summary>
        private bool m_WasPassRecieved;

        private readonly ILoggingService m_LoggingService;

        private readonly ISerialPortWrapper m_SerialPortWrapper;

        /// <summary>
        /// A new worker is created for each update. WaitForPass and the verify failure path detach
        /// its DoWork handlers.
        /// </summary>
        private BackgroundWorker m_BackgroundWorker;

        #endregion

        #region Constructors

        public FirmwareUpdateService(ILoggingService loggingService, ISerialPortWrapper serialPortWrapper)
        {
            if (loggingService == null)
            {
                throw new ArgumentNullException("loggingService");
            }

            if (serialPortWrapper == null)
            {
                throw new ArgumentNullException("serialPortWrapper");
            }

            this.m_LoggingService = loggingService;
            this.m_SerialPortWrapper = serialPortWrapper;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised from the worker thread, so subscribers run off the UI thread.
        /// </summary>
        public event EventHandler<ProgressEventArgs> ProgressEvent;

        #endregion

        #region Fields

        /// <summary>
        /// Set by SerialPortWrapper_DataReceivedHandler when a received chunk equals
        /// m_ExpectedBytes. The wait loops poll it.
        /// </summary>
        private bool m_WasCharacterRead;

        private string m_FirmwareFile;

        private string m_ComPort;

        private byte[] m_ExpectedBytes;

        private byte[] m_WriteBytes;

        private string m_UpdateName;

        /// <summary>
        /// Holds all received text as ASCII, so "PASS" is still detected when it arrives split
        /// across several chunks. Cleared at the start of a block upload.
        /// </summary>
        private string m_ReadBytes;

        #endregion

        #region Properties

        /// <summary>
        /// True from StartUpdating until WaitForPass, the verify failure path or OnUpdateCompleted
        /// clears it. It keeps a second worker from starting.
        /// </summary>
        public bool IsUpdating { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true only when the device sends back exactly "A" within about 100 ms at 9600
        /// baud. If anything throws, it closes the port, unsubscribes and returns false.
        /// </summary>
        public bool TestIsDeviceConnected(string commPort)
        {
            try
            {
                m_LoggingService.LogInfo(GetType(), "Checking device connectivity");
                this.m_SerialPortWrapper.DataReceivedHandler += this.SerialPortWrapper_DataReceivedHandler;
                m_LoggingService.LogInfo(GetType(), "Opening port with baud 9600");
                this.m_SerialPortWrapper.Open(
                    commPort, 9600, Parity.None, 8, StopBits.One, this.m_MaxWaitForPass, this.m_MaxWaitForPass, true, true);

                this.m_ExpectedBytes = Encoding.ASCII.GetBytes("A");
                this.m_WriteBytes = Encoding.ASCII.GetBytes("A");

                this.m_WasCharacterRead = false;
                this.m_SerialPortWrapper.Write(this.m_WriteBytes);

                // Polls every 20 ms, so it gives up after about 100 to 120 ms.
                var timeout = DateTime.Now.AddMilliseconds(100);
                while (!this.m_WasCharacterRead && DateTime.Now < timeout)
                {
                    Thread.Sleep(20);
                }

                m_LoggingService.LogInfo(GetType(), "Closing serial port");
                this.m_SerialPortWrapper.Close();

                m_LoggingService.LogInfo(
                    GetType(), string.Format("Checking device connectivity had result {0}", this.m_WasCharacterRead));
                // Each call subscribes again. Without this removal the handler would run once more
                // per received chunk after every test.
                this.m_SerialPortWrapper.DataReceivedHandler -= this.SerialPortWrapper_DataReceivedHandler;

                return this.m_WasCharacterRead;
            }
            catch
            {
                Console.WriteLine("Exception when opening com port");
                this.m_SerialPortWrapper.Close();
                this.m_SerialPortWrapper.DataReceivedHandler -= this.SerialPortWrapper_DataReceivedHandler;
                return false;
            }
        }

        /// <summary>
        /// Only starts the worker and returns, unless one is already running. Results arrive
        /// through ProgressEvent, which is raised on the worker thread.
        /// </summary>
        public void StartUpdating(string commPort, string firmwareFilePath, UpdateMode updateMode, string name)
        {
            if (this.IsUpdating)
            {
                m_LoggingService.LogWarning(GetType(), "Already running");
                return;
            }
            else
            {
                m_LoggingService.LogInfo(
                    GetType(), string.Format("Update started {0} from file {1}", name, Path.GetFileName(firmwareFilePath)));
            }

            // The DoWork handlers read these fields rather than parameters, so they must be set
            // before the worker starts.
            this.m_FirmwareFile = firmwareFilePath;
            this.m_ComPort = commPort;
            this.m_UpdateName = name;
            // Set before RunWorkerAsync, so a second call made right away is rejected.
            this.IsUpdating = true;

            this.m_BackgroundWorker = new BackgroundWorker();

            // Any mode other than VerifyEachByte selects block upload.
            if (updateMode == UpdateMode.VerifyEachByte)
            {
                this.m_BackgroundWorker.DoWork += this.OnUpdateVerifyingEachByte;
            }
            else
            {
                this.m_BackgroundWorker.DoWork += this.OnUpdateWithNoVerify;
            }

            // Normal success and failure are reported inside the handlers. This one matters only
            // when a handler throws.
            this.m_BackgroundWorker.RunWorkerCompleted += this.OnUpdateCompleted;
            this.m_BackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Reads the whole file into memory and writes it in blocks of up to 1024 bytes with no
        /// per-block check. It reports progress before each block and then waits for PASS.
        /// </summary>
        private void OnUpdateWithNoVerify(object sender, DoWorkEventArgs e)
        {
            m_LoggingService.LogInfo(GetType(), string.Format("{0} file upload started", this.m_UpdateName));


            var fileStream = new FileStream(this.m_FirmwareFile, FileMode.Open, FileAccess.Read);

            var fileBytes = new byte[fileStream.Length];

            // Only the bytesRead bytes returned by this single Read are sent.
            var bytesRead = fileStream.Read(fileBytes, 0, (int)fileStream.Length);
            fileStream.Close();

            var doneBytes = 0;

            this.m_ReadBytes = "";

            // This handler only looks for PASS and never compares echoes.
            this.m_SerialPortWrapper.DataReceivedHandler += this.SerialPortWrapper_PassReaderHandler;

            m_LoggingService.LogInfo(GetType(), "Opening port with baud 115200");
            this.m_SerialPortWrapper.Open(
                this.m_ComPort, 115200, Parity.None, 8, StopBits.One, this.m_MaxWaitForPass, this.m_MaxWaitForPass, true, true);

            while (doneBytes < bytesRead)
            {
                var progressEventArgs = new ProgressEventArgs { IsComplete = false, HasError = false };
                progressEventArgs.Message = string.Format("Performing {0} Update", this.m_UpdateName);
                // Progress is computed before the block is sent. For example, 2048 of 5000 bytes
                // gives 40.96, truncated to 40, so this loop never reports 100.
                progressEventArgs.PercentComplete = (int)(((double)doneBytes / bytesRead) * 100);

                if (this.ProgressEvent != null)
                {
                    this.ProgressEvent(this, progressEventArgs);
                }

                    m_LoggingService.LogDebug(GetType(),
                        string.Format(
                            "{0} percent complete {1}/{2}",
                            progressEventArgs.PercentComplete,
                            doneBytes,
                            bytesRead));

                // Example: a 5000-byte file goes out as 1024, 1024, 1024, 1024, then 904 bytes.
                var bytesToWrite = Math.Min(1024, bytesRead - doneBytes);
                this.m_SerialPortWrapper.Write(fileBytes, doneBytes, bytesToWrite);

                // This copy exists only for the hex debug log below.
                var writtenBytes = new byte[bytesToWrite];

                Array.Copy(fileBytes, doneBytes, writtenBytes, 0, bytesToWrite);

                m_LoggingService.LogDebug(GetType(),
                    string.Format(
                        "Writting {0} bytes {1}", bytesToWrite, this.hexFromBytes(writtenBytes)));

                doneBytes += bytesToWrite;
            }

            this.WaitForPass();
        }

        /// <summary>
        /// Sends one byte at a time at 9600 baud and waits up to 1 s for the same byte to come
        /// back. It then reopens the port at 115200 and waits for PASS.
        /// </summary>
        private void OnUpdateVerifyingEachByte(object sender, DoWorkEventArgs e)
        {
            m_LoggingService.LogInfo(GetType(), string.Format("{0} file upload started", this.m_UpdateName));


            var fileStream = new FileStream(this.m_FirmwareFile, FileMode.Open, FileAccess.Read);

            var fileBytes = new byte[fileStream.Length];

            long bytesRead = fileStream.Read(fileBytes, 0, (int)fileStream.Length);
            fileStream.Close();

            // This subscription stays in place after the port is reopened at 115200, so this
            // handler is also what detects PASS in this mode. WaitForPass removes it.
            this.m_SerialPortWrapper.DataReceivedHandler += this.SerialPortWrapper_DataReceivedHandler;

            m_LoggingService.LogInfo(GetType(), "Opening port with baud 9600");
            this.m_SerialPortWrapper.Open(
                this.m_ComPort, 9600, Parity.None, 8, StopBits.One, this.m_MaxWaitForPass, this.m_MaxWaitForPass, true, true);

            for (int i = 0; i < bytesRead; i++)
            {
                // Progress is reported every 10th byte. For example, i = 9 of 500 gives (10 / 500)
                // * 100 = 2.
                if (this.ProgressEvent != null && (i + 1) % 10 == 0)
                {
                    var progressEventArgs = new ProgressEventArgs();
                    progressEventArgs.IsComplete = false;
                    progressEventArgs.Message = string.Format("Performing {0} Update", this.m_UpdateName);
                    progressEventArgs.PercentComplete = (int)(((i + 1f) / bytesRead) * 100);
                    m_LoggingService.LogDebug(GetType(),
                        string.Format(
                            "{0} percent complete {1}/{2}",
                            progressEventArgs.PercentComplete,
                            (i + 1),
                            bytesRead));
                    this.ProgressEvent(this, progressEventArgs);
                }

                this.m_WriteBytes = new[] { fileBytes[i] };
                // The expected reply is the byte just written; the device must echo it.
                this.m_ExpectedBytes = new[] { fileBytes[i] };

                // Cleared before each write. The receive handler sets it when a chunk equals this
                // byte.
                this.m_WasCharacterRead = false;

                this.m_SerialPortWrapper.Write(this.m_WriteBytes);

                var timeout = DateTime.Now.AddMilliseconds(1000);
                while (!this.m_WasCharacterRead && DateTime.Now < timeout)
                {
                    Thread.Sleep(20);
                }

                // A missing echo is tolerated for the last four bytes. With 500 bytes, only
                // indexes 0 to 495 can fail; 496 to 499 continue after the 1 s timeout.
                if (!this.m_WasCharacterRead && i < bytesRead - 4)
                {
                    m_LoggingService.LogWarning(GetType(), string.Format("Firmware update failed {0}", i));
                    var progressEventArgs = new ProgressEventArgs();
                    progressEventArgs.IsComplete = true;
                    progressEventArgs.HasError = true;
                    progressEventArgs.Message = "Update failed";
                    progressEventArgs.PercentComplete = 0;
                    if (this.ProgressEvent != null)
                    {
                        this.ProgressEvent(this, progressEventArgs);
                    }

                    // The failure path releases everything itself and returns without WaitForPass,
                    // so the error event is the only final report.
                    this.m_SerialPortWrapper.DataReceivedHandler -= this.SerialPortWrapper_DataReceivedHandler;
                    this.m_BackgroundWorker.DoWork -= this.OnUpdateVerifyingEachByte;
                    m_LoggingService.LogInfo(GetType(), "Closing serial port");
                    this.m_SerialPortWrapper.Close();
                    this.IsUpdating = false;
                    return;
                }
            }

            // The port is closed first because SerialPortWrapper.Open does nothing while a port is
            // already held, so the baud would otherwise stay 9600.
            m_LoggingService.LogInfo(GetType(), "Closing serial port");
            this.m_SerialPortWrapper.Close();

            m_LoggingService.LogInfo(GetType(), "Opening port with baud 115200");
            this.m_SerialPortWrapper.Open(
                this.m_ComPort, 115200, Parity.None, 8, StopBits.One, this.m_MaxWaitForPass, this.m_MaxWaitForPass, true, true);

            this.WaitForPass();
        }

        /// <summary>
        /// Runs on the serial port's event thread. It reads all pending bytes, appends them to
        /// m_ReadBytes and checks for PASS. An echo counts only when the whole chunk equals the
        /// expected bytes; a chunk with the echo plus extra bytes is logged as unknown.
        /// </summary>
        private void SerialPortWrapper_DataReceivedHandler(object sender, EventArgs e)
        {
            var bytesToRead = this.m_SerialPortWrapper.BytesToRead();
            if (bytesToRead > 0)
            {
                var bytes = new byte[bytesToRead];
                this.m_SerialPortWrapper.Read(bytes, 0, bytesToRead);

                var receivedString = Encoding.ASCII.GetString(bytes);
                var expectedString = Encoding.ASCII.GetString(this.m_ExpectedBytes);

                this.m_ReadBytes += receivedString;

                if (this.m_ReadBytes.EndsWith("PASS"))
                {
                        m_LoggingService.LogInfo(GetType(), "Got PASS");
                    this.m_WasPassRecieved = true;
                }

                if (receivedString.Equals(expectedString))
                {
                    this.m_WasCharacterRead = true;
                }
                else
                {
                    m_LoggingService.LogWarning(GetType(), string.Format("Got unknown bytes {0}", this.hexFromBytes(bytes)));
                }

                m_LoggingService.LogDebug(GetType(), this.hexFromBytes(bytes));
            }
            else
            {
                m_LoggingService.LogDebug(GetType(), "Got Data with length 0");
            }
        }

        /// <summary>
        /// Only accumulates text and checks for PASS; it never looks at m_ExpectedBytes.
        /// </summary>
        private void SerialPortWrapper_PassReaderHandler(object sender, EventArgs e)
        {
            var bytesToRead = this.m_SerialPortWrapper.BytesToRead();
            if (bytesToRead > 0)
            {
                var bytes = new byte[bytesToRead];
                this.m_SerialPortWrapper.Read(bytes, 0, bytesToRead);

                var receivedString = Encoding.ASCII.GetString(bytes);

                this.m_ReadBytes += receivedString;

                    m_LoggingService.LogDebug(GetType(), this.hexFromBytes(bytes));

                if (this.m_ReadBytes.EndsWith("PASS"))
                {
                    m_LoggingService.LogInfo(GetType(), "Got PASS");
                    this.m_WasPassRecieved = true;
                    return;
                }
            }
            else
            {
                    m_LoggingService.LogInfo(GetType(), "Got Data with length 0");
            }
        }

        private void WaitForPass()
        {
            // Cleared first, so only a PASS detected after this point ends the wait.
            this.m_WasPassRecieved = false;
            var progressEventArgs = new ProgressEventArgs();
            progressEventArgs.IsComplete = false;
            progressEventArgs.HasError = false;
            progressEventArgs.Message = "Waiting for PASS message";
            // A fixed 99 is reported while waiting, whichever mode ran.
            progressEventArgs.PercentComplete = 99;
            if (this.ProgressEvent != null)
            {
                this.ProgressEvent(this, progressEventArgs);
            }

            m_LoggingService.LogInfo(GetType(), "waiting for pass");
            var timeout = DateTime.Now.AddMilliseconds(this.m_MaxWaitForPass);
            // Polls every 250 ms for up to 10000 ms, which is about 40 checks.
            while (DateTime.Now < timeout && !this.m_WasPassRecieved)
            {
                Thread.Sleep(250);
            }

            this.IsUpdating = false;
            m_LoggingService.LogInfo(GetType(), "Closing serial port");
            // Both receive handlers are removed because this method serves both modes. Removing a
            // handler that is not subscribed has no effect.
            this.m_SerialPortWrapper.DataReceivedHandler -= this.SerialPortWrapper_PassReaderHandler;
            this.m_SerialPortWrapper.DataReceivedHandler -= this.SerialPortWrapper_DataReceivedHandler;

            // Both DoWork handlers are detached for the same reason: this method does not know
            // which one ran.
            this.m_BackgroundWorker.DoWork -= this.OnUpdateVerifyingEachByte;
            this.m_BackgroundWorker.DoWork -= this.OnUpdateWithNoVerify;

            this.m_SerialPortWrapper.Close();

            if (this.m_WasPassRecieved)
            {
                    progressEventArgs = new ProgressEventArgs();
                    progressEventArgs.IsComplete = true;
                    progressEventArgs.HasError = false;
                    progressEventArgs.Message = string.Format("{0} Update Complete", this.m_UpdateName);
                    progressEventArgs.PercentComplete = 100;
                    if (this.ProgressEvent != null)
                    {
                        this.ProgressEvent(this, progressEventArgs);
                    }

                m_LoggingService.LogInfo(GetType(), "file upload complete");
            }
            else
            {
                    var errorArgs = new ProgressEventArgs();
                    errorArgs.IsComplete = true;
                    errorArgs.HasError = true;
                    errorArgs.Message = string.Format("{0} Update Failed because PASS was not received", this.m_UpdateName);
                    errorArgs.PercentComplete = 0;
                    if (this.ProgressEvent != null)
                    {
                        this.ProgressEvent(this, errorArgs);
                    }

                m_LoggingService.LogWarning(GetType(), "file upload falied");
            }
        }

        /// <summary>
        /// An exception thrown by either DoWork handler, such as a port that fails to open, ends the
        /// update as failed and releases the port.
        /// </summary>
        private void OnUpdateCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // With no exception, the DoWork handler has already raised its final event.
            if (e.Error == null)
            {
                return;
            }

            m_LoggingService.LogError(GetType(), string.Format("{0} file upload failed {1}", this.m_UpdateName, e.Error.Message));
            // Releases the port here because the throwing handler may not have reached its own
            // cleanup.
            this.m_SerialPortWrapper.DataReceivedHandler -= this.SerialPortWrapper_PassReaderHandler;
            this.m_SerialPortWrapper.DataReceivedHandler -= this.SerialPortWrapper_DataReceivedHandler;
            this.m_SerialPortWrapper.Close();
            this.IsUpdating = false;

            var errorArgs = new ProgressEventArgs();
            errorArgs.IsComplete = true;
            errorArgs.HasError = true;
            errorArgs.Message = string.Format("{0} Update Failed", this.m_UpdateName);
            errorArgs.PercentComplete = 0;
            if (this.ProgressEvent != null)
            {
                this.ProgressEvent(this, errorArgs);
            }
        }

        /// <summary>
        /// Example: bytes 0x1F, 0xA0 give "1F-A0" from BitConverter, which becomes "0x1FA0".
        /// </summary>
        private string hexFromBytes(byte[] bytes)
        {
            return string.Format("0x{0}", BitConverter.ToString(bytes).Replace("-", ""));
        }

        #endregion
    }
}
