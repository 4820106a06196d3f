// Stand-in for the ESG device on its serial port, which can't be had here: an ISerialPortWrapper
// that answers as FirmwareUpdateService expects the device to.
namespace Updater.Stubs
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Ports;
    using System.Linq;
    using System.Text;
    using System.Threading;

    using Updater.CoreModule.Services;

    /// <summary>
    /// At 9600 baud it echoes each byte written. At 115200, once it has received an image in this
    /// opening or the one before, it answers PASS after the line has been quiet for QuietMilliseconds.
    /// A silent device answers nothing and receives nothing, as when it is unplugged.
    /// </summary>
    public class EsgDeviceStandIn : ISerialPortWrapper
    {
        public const int QuietMilliseconds = 1000;

        private readonly object m_Lock = new object();
        private readonly string m_PortName;
        private readonly Queue<byte> m_ToRead = new Queue<byte>();
        private readonly Timer m_QuietTimer;
        private List<byte> m_ThisOpening = new List<byte>();
        private List<byte> m_OpeningBefore = new List<byte>();
        private int m_Baud;
        private bool m_IsOpen;

        public EsgDeviceStandIn(string portName)
        {
            this.m_PortName = portName;
            this.m_QuietTimer = new Timer(state => this.AnswerPass());
        }

        public event EventHandler DataReceivedHandler;

        public bool Silent { get; set; }

        /// <summary>
        /// The bytes of the last image received: this opening's, else the one before's.
        /// </summary>
        public byte[] Image
        {
            get
            {
                lock (this.m_Lock)
                {
                    return (this.m_ThisOpening.Count > 0 ? this.m_ThisOpening : this.m_OpeningBefore).ToArray();
                }
            }
        }

        public List<string> LoadCommPorts()
        {
            return new List<string> { this.m_PortName };
        }

        public void Open(string comPort, int baud, Parity parity, int dataBits, StopBits stopBits, int readTimeout, int writeTimeout, bool enableRTS, bool enableDTR)
        {
            if (comPort != this.m_PortName)
            {
                throw new IOException(string.Format("The port '{0}' does not exist.", comPort));
            }

            lock (this.m_Lock)
            {
                if (this.m_IsOpen)
                {
                    return;
                }

                this.m_IsOpen = true;
                this.m_Baud = baud;
                this.m_OpeningBefore = this.m_ThisOpening;
                this.m_ThisOpening = new List<byte>();
                this.m_QuietTimer.Change(QuietMilliseconds, Timeout.Infinite);
            }
        }

        public void Write(string message)
        {
            this.Write(Encoding.ASCII.GetBytes(message));
        }

        public void Write(byte theByte)
        {
            this.Write(new[] { theByte });
        }

        public void Write(byte[] theBytes)
        {
            this.Write(theBytes, 0, theBytes.Length);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            var written = buffer.Skip(offset).Take(count).ToArray();
            lock (this.m_Lock)
            {
                if (!this.m_IsOpen || this.Silent)
                {
                    return;
                }

                this.m_ThisOpening.AddRange(written);
                this.m_QuietTimer.Change(QuietMilliseconds, Timeout.Infinite);
                if (this.m_Baud != 9600)
                {
                    return;
                }

                foreach (var b in written)
                {
                    this.m_ToRead.Enqueue(b);
                }
            }

            this.RaiseDataReceived();
        }

        public void Close()
        {
            lock (this.m_Lock)
            {
                this.m_IsOpen = false;
                this.m_ToRead.Clear();
                this.m_QuietTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            lock (this.m_Lock)
            {
                var read = 0;
                while (read < count && this.m_ToRead.Count > 0)
                {
                    buffer[offset + read++] = this.m_ToRead.Dequeue();
                }

                return read;
            }
        }

        public int BytesToRead()
        {
            lock (this.m_Lock)
            {
                return this.m_ToRead.Count;
            }
        }

        private void AnswerPass()
        {
            lock (this.m_Lock)
            {
                if (!this.m_IsOpen || this.Silent || this.m_Baud != 115200
                    || (this.m_ThisOpening.Count == 0 && this.m_OpeningBefore.Count == 0))
                {
                    return;
                }

                foreach (var b in Encoding.ASCII.GetBytes("PASS"))
                {
                    this.m_ToRead.Enqueue(b);
                }
            }

            this.RaiseDataReceived();
        }

        private void RaiseDataReceived()
        {
            var handler = this.DataReceivedHandler;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
