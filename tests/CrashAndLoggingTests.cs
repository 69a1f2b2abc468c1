/*
 * Tests the media domain's shutdown notifications and the feature loggers.
 * MediaDomainCrashHandler.Instance is a process-wide singleton, so each test subscribes a
 * temporary Shutdown listener and removes it again in a finally block. The test reads both the
 * raised event arguments and the log text written during the call. CanTerminateProcess must be
 * false, so that a fatal notification logs and raises the event without ending the test process.
 * The log assertions depend on the current process id, which the handler uses as the domain name
 * by default.
 */
using System;
using System.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Logging.Core;
using Xunit;

namespace Lantedor.Media.Common.Tests
{
    public class CrashHandlerTests
    {
        /// <summary>
        /// The handler names its logger and, unless it is given another one, its domain after this
        /// process id.
        /// </summary>
        private static readonly string ProcessId = Process.GetCurrentProcess().Id.ToString();

        private static (ShutdownEventArgs Args, string Log) Notify(Action<MediaDomainCrashHandler> notify)
        {
            var handler = MediaDomainCrashHandler.Instance;
            // This guard runs before every notification. A crash notification could otherwise end
            // the test run.
            Assert.False(handler.CanTerminateProcess);
            ShutdownEventArgs received = null;
            EventHandler<ShutdownEventArgs> listener = (sender, args) => received = args;
            handler.Shutdown += listener;
            try
            {
                using (var log = new LogCapture())
                {
                    notify(handler);
                    // The tuple is built inside the using block, so the log text is read before
                    // the capture is closed.
                    return (received, log.Text);
                }
            }
            finally
            {
                // The listener is removed even when an assertion fails, so later tests on the
                // shared singleton do not receive stale events.
                handler.Shutdown -= listener;
            }
        }

        [Fact]
        public void CrashRaisesShutdownAndLogsFatally()
        {
            var failure = new InvalidOperationException("decoder thread failed");

            // A fatal reason is logged at Fatal severity with exitcode=-2 for this call. The log
            // also says that no crash dump was collected and includes the exception's message.
            var (args, log) = Notify(h => h.NotifyCrash(ShutdownReason.UnhandledException, MediaDomainCrashHandler.DedicatedThreadUnhandledException, failure));

            Assert.Equal(ShutdownReason.UnhandledException, args.Reason);
            Assert.Same(failure, args.Exception);
            Assert.Contains($"Fatal Lantedor.Media.Common.MediaDomainCrashHandler#{ProcessId}: Media domain '{ProcessId}' is shutting down. (reason=UnhandledException exitcode=-2)", log);
            Assert.Contains("No crash dump was collected", log);
            Assert.Contains("decoder thread failed", log);
        }

        [Fact]
        public void ServiceDomainNotificationsNameTheirDomain()
        {
            // The domain name given here replaces the process id. The details are shown as
            // [reason, details] with exitcode=0.
            var (disposing, log) = Notify(h => h.NotifyServiceDomainDisposing("domain-7", "settings changed", true));
            Assert.Equal(ShutdownReason.ServiceDomainDisposing, disposing.Reason);
            Assert.Contains("Media domain 'domain-7' is shutting down. (reason=[ServiceDomainDisposing, settings changed] exitcode=0)", log);

            var (disposed, disposedLog) = Notify(h => h.NotifyServiceDomainDisposed());
            Assert.Equal(ShutdownReason.ServiceDomainDisposed, disposed.Reason);
            Assert.Contains($"Media domain '{ProcessId}' is shutting down. (reason=ServiceDomainDisposed exitcode=0)", disposedLog);
        }

        [Fact]
        public void NonFatalShutdownsLogWithoutADump()
        {
            // HardwareDecodingDriverFailure is not fatal and logs a Warning, while Refresh logs at
            // Error. Neither produces the "shutting down" line or mentions a crash dump.
            var (_, warning) = Notify(h => h.NotifyCrash(ShutdownReason.HardwareDecodingDriverFailure, 0, new Exception("driver reset")));
            Assert.Contains($"Warning Lantedor.Media.Common.MediaDomainCrashHandler#{ProcessId}: '{ProcessId}' - Shutdown (reason=HardwareDecodingDriverFailure exitcode=0)...", warning);
            Assert.DoesNotContain("crash dump", warning);

            var (_, error) = Notify(h => h.NotifyCrash(ShutdownReason.Refresh));
            Assert.Contains($"Error Lantedor.Media.Common.MediaDomainCrashHandler#{ProcessId}: '{ProcessId}' - Shutdown (reason=Refresh exitcode=0)", error);
        }

        [Theory]
        [InlineData(ShutdownReason.Refresh, false, false, false)]
        [InlineData(ShutdownReason.Destroyed, false, false, false)]
        [InlineData(ShutdownReason.HardwareDecodingDriverFailure, false, true, false)]
        [InlineData(ShutdownReason.ThreadFreeze, true, true, true)]
        [InlineData(ShutdownReason.FatalDewarperFailure, true, true, false)]
        public void ReasonsAreFatalUnusableOrTimeouts(ShutdownReason reason, bool fatal, bool unusable, bool timeout)
        {
            // ThreadFreeze is the only case here that is a timeout. FatalDewarperFailure is fatal
            // without being a timeout, and a driver failure makes the process unusable without
            // being fatal.
            Assert.Equal((fatal, unusable, timeout), (reason.IsFatal(), reason.MakesProcessUnusable(), reason.IsTimeout()));
        }

        [Fact]
        public void DetailsAreShownOnlyWhenGiven()
        {
            Assert.Equal("[ThreadFreeze, render thread]", ShutdownReason.ThreadFreeze.ToStringWithDetails("render thread"));
            // A null detail leaves the bare reason name without brackets.
            Assert.Equal("ThreadFreeze", ShutdownReason.ThreadFreeze.ToStringWithDetails(null));
        }
    }

    public class FeatureLogTests
    {
        /// <summary>
        /// The feature logger returns null until its own Debug level is enabled. After that, it
        /// writes the entry itself and tags it with the instance's short name, unless the instance
        /// logger has Debug enabled, in which case the entry comes from the instance logger
        /// directly.
        /// </summary>
        [Fact]
        public void InstanceLoggerWinsElseTheFeatureLoggerTagsTheInstance()
        {
            var feature = (Logger)FeatureLog.FrameDrop;
            var instance = (Logger)GlobalLogManager.CreateInstanceLogger(new Widget(), "cam.1");
            using (var log = new LogCapture())
            {
                Assert.Null(feature.ForDebug(instance));
                Assert.Null(feature.ForPerf(null));

                // Feature severity is shared state. It is turned off again in the finally block so
                // that FrameDrop debug output does not leak into other tests.
                feature.SetSeverityEnabled(LogSeverity.Debug, true);
                try
                {
                    feature.ForDebug(instance).Value.Trace("dropped 3 frames");
                    instance.SetSeverityEnabled(LogSeverity.Debug, true);
                    feature.ForDebug(instance).Value.Trace("dropped 4 frames");
                    // With no instance, Warning still goes through the feature logger, without a
                    // tag.
                    feature.ForWarning(null).Value.Trace("queue full");
                }
                finally
                {
                    feature.SetSeverityEnabled(LogSeverity.Debug, false);
                }

                Assert.Contains("Debug Lantedor.Media.Common.FrameDrop [Widget#cam.1]: dropped 3 frames", log.Text);
                Assert.Contains("Debug Lantedor.Media.Common.Tests.Widget#cam.1: dropped 4 frames", log.Text);
                Assert.Contains("Warning Lantedor.Media.Common.FrameDrop: queue full", log.Text);
            }
        }

        /// <summary>
        /// Only the namespace before the first '#' part is dropped. The dot inside "cam.1" follows
        /// '#', so "Widget#cam.1" is kept whole.
        /// </summary>
        [Theory]
        [InlineData("Lantedor.Media.Common.MediaDomainCrashHandler#1234", "MediaDomainCrashHandler#1234")]
        [InlineData("Lantedor.Media.Common.FrameDrop", "FrameDrop")]
        [InlineData("Widget#cam.1", "Widget#cam.1")]
        public void ShortNameDropsTheNamespace(string fullName, string shortName)
        {
            Assert.Equal(shortName, new Logger(fullName).ShortName());
        }
    }
}
