/*
 * Manages a single SerialPort. Open creates and opens it, and forwards its DataReceived event as
 * the parameterless DataReceivedHandler event. Close unsubscribes, closes, disposes and clears it,
 * so a later Open creates a fresh port. Because Open returns unchanged while a port is held, a
 * caller that wants a different baud rate must call Close first.
 */
namespace Updater.CoreModule.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;

    using Updater.Infrastructure.Coverage;

    /// <summary>
    /// Thin wrapper over System.IO.Ports.SerialPort that holds at most one port. Write, Read,
    /// BytesToRead and Close do nothing or return 0 while no port is open.
    /// </summary>
    [CoverageExclude]
    public class SerialPortWrapper : ISerialPortWrapper
    {
        #region Fields

        /// <summary>
        /// Null whenever no port is open. Every method checks this before touching the port.
        /// </summary>
        private SerialPort m_SerialPort;

        #endregion

        #region Events

        public event EventHandler DataReceivedHandler;

        #endregion

        #region Methods

        /// <summary>
        /// Returns a new list of the port names the system reports on each call.
        /// </summary>
        public List<string> LoadCommPorts()
        {
            return new List<string>(SerialPort.GetPortNames());
        }

        public void Open(
            string comPort, 
            int baud, 
            Parity parity, 
            int dataBits, 
            StopBits stopBits, 
            int readTimeout, 
            int writeTimeout, 
            bool enableRTS, 
            bool enableDTR)
        {
            // A second Open is ignored silently, even with a different port or baud, so the
            // earlier settings stay in effect.
            if (this.m_SerialPort != null)
            {
                return;
            }

            this.m_SerialPort = new SerialPort(comPort, baud, parity, dataBits, stopBits);
            this.m_SerialPort.ReadTimeout = readTimeout;
            this.m_SerialPort.WriteTimeout = writeTimeout;
            this.m_SerialPort.RtsEnable = enableRTS;
            this.m_SerialPort.DtrEnable = enableDTR;
            // Subscribed before opening, so data arriving right after Open is forwarded.
            this.m_SerialPort.DataReceived += this.SerialPortDataReceived;
            try
            {
                this.m_SerialPort.Open();
            }
            catch
            {
                // A port that failed to open is not kept, so a later Open tries again.
                this.m_SerialPort.Dispose();
                this.m_SerialPort = null;
                // Rethrows the original exception, so the caller still sees why the port failed to
                // open.
                throw;
            }
        }

        public void Write(string message)
        {
            if (this.m_SerialPort == null)
            {
                return;
            }

            this.m_SerialPort.Write(message);
        }

        public void Write(byte theByte)
        {
            if (this.m_SerialPort == null)
            {
                return;
            }

            this.m_SerialPort.Write(new[] { theByte }, 0, 1);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            if (this.m_SerialPort == null)
            {
                return;
            }

            this.m_SerialPort.Write(buffer, offset, count);
        }

        public void Write(byte[] theBytes)
        {
            if (this.m_SerialPort == null)
            {
                return;
            }

            this.m_SerialPort.Write(theBytes, 0, theBytes.Length);
        }

        public void Close()
        {
            if (this.m_SerialPort == null)
            {
                return;
            }

            // Unsubscribed before closing, so nothing is forwarded from a port being torn down.
            this.m_SerialPort.DataReceived -= this.SerialPortDataReceived;
            this.m_SerialPort.Close();
            this.m_SerialPort.Dispose();
            this.m_SerialPort = null;
        }

        /// <summary>
        /// Uses the ReadTimeout set in Open, so a read with no data available throws
        /// TimeoutException.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (this.m_SerialPort == null)
            {
                return 0;
            }

            return this.m_SerialPort.Read(buffer, offset, count);
        }

        public int BytesToRead()
        {
            if (this.m_SerialPort == null)
            {
                return 0;
            }

            return this.m_SerialPort.BytesToRead;
        }

        /// <summary>
        /// SerialPort raises DataReceived on a secondary thread, so subscribers run there. The
        /// SerialPort itself is passed as sender.
        /// </summary>
        private void SerialPortDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (this.DataReceivedHandler != null)
            {
                this.DataReceivedHandler(sender, e);
            }
        }

        #endregion
    }
}
