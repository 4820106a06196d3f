/*
 * Checks that VisualLog4NetService shows info, warnings and errors in the debug log presenter,
 * while every level, debug included, goes to log4net. A test double replaces the presenter, and a
 * MemoryAppender captures the log4net events.
 */
namespace Updater.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    using log4net;
    using log4net.Appender;
    using log4net.Config;

    using Updater.CoreModule.Presenters.DebugLog;
    using Updater.CoreModule.Services;
    using Updater.CoreModule.Views.DebugLog;
    using Updater.Infrastructure.Threading;

    using Xunit;

    public class VisualLog4NetServiceTests
    {
        /// <summary>
        /// DebugLogPresenter is WPF and can't load under Mono: this double records what it is told.
        /// </summary>
        private class DebugLogDouble : IDebugLogPresenter
        {
            /// <summary>
            /// Keeps each OnLogText call in order; the other members exist only to satisfy
            /// IDebugLogPresenter and are left unset.
            /// </summary>
            public readonly List<string> Lines = new List<string>();

            public IDebugLogView View { get; set; }

            public ICommand OnClearCommand { get; set; }

            public ThreadSafeObservableCollection<string> LogEntries { get; set; }

            public void OnLogText(string text)
            {
                this.Lines.Add(text);
            }
        }

        [Fact]
        public void InfoWarningAndErrorReachTheDebugLogAndEveryMessageReachesLog4Net()
        {
            var appender = new MemoryAppender();
            // Configures the repository log4net uses for the assembly that declares
            // VisualLog4NetService's base class, so the memory appender captures its events.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(VisualLog4NetService).BaseType.Assembly), appender);
            var debugLog = new DebugLogDouble();
            var service = new VisualLog4NetService(debugLog);
            var type = typeof(VisualLog4NetServiceTests);

            service.LogDebug(type, "bytes 0x41");
            service.LogInfo(type, "Update started");
            service.LogWarning(type, "Already running");
            service.LogError(type, "Port lost");

            // The debug message is left out of the debug log, and warnings and errors gain the
            // prefixes shown.
            Assert.Equal(new[] { "Update started", "Warning: Already running", "Error: Port lost" }, debugLog.Lines);
            Assert.Equal(
                new[] { "bytes 0x41", "Update started", "Already running", "Port lost" },
                appender.GetEvents().Where(e => e.LoggerName == type.FullName).Select(e => e.RenderedMessage));
        }
    }
}
