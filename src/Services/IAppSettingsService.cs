/*
 * Loads and saves the application's persisted settings as a single AppSettings object.
 */
namespace Updater.CoreModule.Services
{
    public interface IAppSettingsService
    {
        void SaveSettings(AppSettings settings);
        AppSettings LoadSettings();
    }
}
