/*
 * Extends Log4NetService so warning, error and info messages also go to the debug log presenter
 * before the base logger writes them. Warnings get a "Warning: " prefix and errors an "Error: "
 * prefix. LogDebug is not overridden here, so this class does not send debug messages, such as
 * FirmwareUpdateService's hex dumps, to the presenter.
 */
namespace Updater.CoreModule.Services
{
    using System;

    using Updater.CoreModule.Presenters.DebugLog;
    using Updater.Infrastructure.Services;

    public class VisualLog4NetService : Log4NetService
    {
        #region Fields

        private readonly IDebugLogPresenter m_DebugLogPresenter;

        #endregion

        #region Constructors

        public VisualLog4NetService(IDebugLogPresenter debugLogPresenter)
        {
            if (debugLogPresenter == null)
            {
                throw new ArgumentNullException("debugLogPresenter");
            }

            this.m_DebugLogPresenter = debugLogPresenter;
        }

        #endregion

        #region Methods

        public override void LogWarning(Type type, string message)
        {
            // The presenter is called first, so if OnLogText throws, the base logger never
            // receives the message.
            this.m_DebugLogPresenter.OnLogText(string.Format("Warning: {0}", message));
            base.LogWarning(type, message);
        }

        public override void LogError(Type type, string message)
        {
            this.m_DebugLogPresenter.OnLogText(string.Format("Error: {0}", message));
            base.LogError(type, message);
        }

        public override void LogInfo(Type type, string message)
        {
            this.m_DebugLogPresenter.OnLogText(message);
            base.LogInfo(type, message);
        }

        #endregion
    }
}
