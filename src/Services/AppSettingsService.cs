/*
 * Persists AppSettings as XML in settings.xml inside a fixed subfolder of the user's application
 * data folder. Saving creates the folder when needed and overwrites the file, while loading
 * returns a default AppSettings when no file exists yet.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Updater.CoreModule.Services
{
    public class AppSettingsService : IAppSettingsService
    {
        public void SaveSettings(AppSettings settings)
        {
            var baseDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Brarolia/ESG Updater");
            if (!Directory.Exists(baseDirectory))
            {
                Directory.CreateDirectory(baseDirectory);
            }

            var filePath = Path.Combine(baseDirectory, "settings.xml");

            var serializer = new XmlSerializer(typeof(AppSettings));
            var writer = new StreamWriter(filePath);
            serializer.Serialize(writer, settings);
            writer.Close();
        }

        public AppSettings LoadSettings()
        {
            // This path is built separately from SaveSettings' folder and file name, so the two
            // must be kept matching.
            var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Brarolia/ESG Updater/settings.xml");

            var serializer = new XmlSerializer(typeof(AppSettings));
            if (File.Exists(filePath))
            {
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return (AppSettings)serializer.Deserialize(fs);
                }
            }

            return new AppSettings();
        }
    }
}
