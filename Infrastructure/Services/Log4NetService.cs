/*
 * Forwards each of the four levels to log4net. It looks up the logger named after the given type
 * on every call, so output follows whatever log4net configuration is active when each message is
 * written.
 */
namespace Updater.Infrastructure.Services
{
    using System;

    using log4net;

    /// <summary>
    /// Passes each message to the log4net logger of its type.
    /// </summary>
    public class Log4NetService : ILoggingService
    {
        #region Methods

        public virtual void LogDebug(Type type, string message)
        {
            LogManager.GetLogger(type).Debug(message);
        }

        public virtual void LogInfo(Type type, string message)
        {
            LogManager.GetLogger(type).Info(message);
        }

        public virtual void LogWarning(Type type, string message)
        {
            LogManager.GetLogger(type).Warn(message);
        }

        public virtual void LogError(Type type, string message)
        {
            LogManager.GetLogger(type).Error(message);
        }

        #endregion
    }
}
