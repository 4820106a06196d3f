/*
 * Holds a COM port name and three file paths as plain settable properties.
 */
namespace Updater.CoreModule.Services
{
    public class AppSettings
    {
        public string ComPort { get; set; }

        public string BinFilePathName { get; set; }

        public string FPGAFilePathName { get; set; }

        public string AntFilePath { get; set; }
    }
}
