namespace Updater.Infrastructure.Services
{
    using System;

    /// <summary>
    /// Logs messages for the given type.
    /// </summary>
    public interface ILoggingService
    {
        void LogDebug(Type type, string message);

        void LogInfo(Type type, string message);

        void LogWarning(Type type, string message);

        void LogError(Type type, string message);
    }
}
