/*
 * Drives FirmwareUpdateService against EsgDeviceStandIn on COM7, recording every progress event
 * and signalling when one reports completion. Update writes the 2500-byte image to a temporary
 * file, starts one update per name and waits up to 30 seconds. The checks then read the last
 * progress event and the bytes the device received.
 */
namespace Updater.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;

    using Updater.CoreModule;
    using Updater.CoreModule.Services;
    using Updater.Infrastructure.Services;
    using Updater.Stubs;

    using Xunit;

    public class FirmwareUpdateServiceTests
    {
        /// <summary>
        /// This device answers only to COM7; opening any other name throws an IOException.
        /// </summary>
        private readonly EsgDeviceStandIn m_Device = new EsgDeviceStandIn("COM7");
        private readonly FirmwareUpdateService m_Service;
        private readonly List<ProgressEventArgs> m_Progress = new List<ProgressEventArgs>();
        private readonly ManualResetEventSlim m_Complete = new ManualResetEventSlim();
        private readonly byte[] m_Image = new byte[2500];

        public FirmwareUpdateServiceTests()
        {
            // The fixed seed gives the same image bytes on every run.
            new Random(7).NextBytes(this.m_Image);
            this.m_Service = new FirmwareUpdateService(new Log4NetService(), this.m_Device);
            this.m_Service.ProgressEvent += (sender, e) =>
            {
                this.m_Progress.Add(e);
                if (e.IsComplete)
                {
                    this.m_Complete.Set();
                }
            };
        }

        private ProgressEventArgs Update(UpdateMode mode, string port, params string[] names)
        {
            var imagePath = Path.GetTempFileName();
            File.WriteAllBytes(imagePath, this.m_Image);

            foreach (var name in names)
            {
                this.m_Service.StartUpdating(port, imagePath, mode, name);
            }

            // Wait returns false on timeout, which fails the test instead of reading progress from
            // an update that never finished.
            Assert.True(this.m_Complete.Wait(TimeSpan.FromSeconds(30)));
            return this.m_Progress.Last();
        }

        [Fact]
        public void DeviceIsConnectedUntilItFallsSilent()
        {
            // COM8 is not the device's port, so opening it throws and the check gives false.
            Assert.True(this.m_Service.TestIsDeviceConnected("COM7"));
            Assert.False(this.m_Service.TestIsDeviceConnected("COM8"));

            // A silent device neither receives nor echoes, so the same port now tests as not
            // connected.
            this.m_Device.Silent = true;
            Assert.False(this.m_Service.TestIsDeviceConnected("COM7"));
        }

        [Theory]
        [InlineData(UpdateMode.VerifyEachByte)]
        [InlineData(UpdateMode.NoVerify)]
        public void UpdateSendsTheImageAndCompletesOnPass(UpdateMode mode)
        {
            // The second start comes while the first runs, and is ignored.
            var last = this.Update(mode, "COM7", "Boot", "ANT");

            Assert.False(last.HasError);
            Assert.Equal(100, last.PercentComplete);
            Assert.Equal("Boot Update Complete", last.Message);
            Assert.False(this.m_Service.IsUpdating);
            var percents = this.m_Progress.Where(p => p.Message == "Performing Boot Update").Select(p => p.PercentComplete).ToList();
            Assert.Equal(percents.OrderBy(p => p), percents);
            // At least three distinct percentages show that progress was reported during the
            // transfer, not only at its end.
            Assert.True(percents.Distinct().Count() >= 3);
            // The device keeps what it received in this opening or the one before, and that must
            // equal the whole image in either mode.
            Assert.Equal(this.m_Image, this.m_Device.Image);
        }

        /// <summary>
        /// Byte by byte, a silent device stops echoing; in blocks, it never answers PASS. A port
        /// that fails to open fails either mode.
        /// </summary>
        [Theory]
        [InlineData(UpdateMode.VerifyEachByte, "COM7", "Update failed")]
        [InlineData(UpdateMode.NoVerify, "COM7", "Boot Update Failed because PASS was not received")]
        [InlineData(UpdateMode.NoVerify, "COM8", "Boot Update Failed")]
        public void SilentOrMissingDeviceFailsTheUpdate(UpdateMode mode, string port, string message)
        {
            this.m_Device.Silent = true;

            var last = this.Update(mode, port, "Boot");

            Assert.True(last.HasError);
            Assert.Equal(message, last.Message);
        }
    }
}
