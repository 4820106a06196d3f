/*
 * Checks that settings saved by one AppSettingsService are read back by a new instance, using a
 * settings location set to a fresh path for each test.
 */
namespace Updater.Tests
{
    using System;
    using System.IO;

    using Updater.CoreModule.Services;

    using Xunit;

    public class AppSettingsServiceTests
    {
        public AppSettingsServiceTests()
        {
            // Mono finds ApplicationData under XDG_CONFIG_HOME: a fresh folder keeps the user's
            // real settings untouched.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        }

        [Fact]
        public void LoadSettingsReturnsWhatSaveSettingsWrote()
        {
            var service = new AppSettingsService();
            // Nothing has been saved at a fresh location, so the first load gives settings with no
            // ComPort.
            Assert.Null(service.LoadSettings().ComPort);

            service.SaveSettings(new AppSettings { ComPort = "COM3", BinFilePathName = @"C:\updates\device.esg" });

            // A second instance is used so the values must come from storage, not from the first
            // service's memory.
            var settings = new AppSettingsService().LoadSettings();
            Assert.Equal("COM3", settings.ComPort);
            Assert.Equal(@"C:\updates\device.esg", settings.BinFilePathName);
        }
    }
}
