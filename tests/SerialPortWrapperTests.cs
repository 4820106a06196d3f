/*
 * Checks that a SerialPortWrapper whose Open threw keeps no port: Close before any open and a
 * Write after each failed open must not throw, and a second open attempt must fail the same way.
 */
namespace Updater.Tests
{
    using System.IO;
    using System.IO.Ports;

    using Updater.CoreModule.Services;

    using Xunit;

    public class SerialPortWrapperTests
    {
        [Fact]
        public void PortThatFailedToOpenIsNotKept()
        {
            var serialPortWrapper = new SerialPortWrapper();
            serialPortWrapper.Close();

            for (var attempt = 0; attempt < 2; attempt++)
            {
                Assert.Throws<IOException>(() => serialPortWrapper.Open("COM9", 9600, Parity.None, 8, StopBits.One, 100, 100, true, true));
                serialPortWrapper.Write(new byte[] { 0x41 });
            }

            serialPortWrapper.Close();
        }
    }
}
