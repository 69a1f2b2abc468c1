/*
 * Central point where a media process reports crashes and service domain shutdowns, all routed
 * through one private routine. Each notice is first raised as the Shutdown event and then logged.
 * Fatal reasons try to capture a memory dump; other reasons are only logged at warning or error
 * level, and the routine returns. After a fatal notice the process may exit with a code that
 * encodes what went wrong, or it may first ask the service host to destroy this service domain.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Lantedor.Diagnostics.Dump;
using Lantedor.Diagnostics.Logging;
using Lantedor.ServiceModel.Publishing.Core;

namespace Lantedor.Media.Common
{
    public class MediaDomainCrashHandler
    {
        /// <summary>
        /// Negative codes identify specific fatal failures; NotifyShutdown exits at once on a
        /// negative code when a service host is set.
        /// </summary>
        public const int DedicatedThreadUnhandledException = -2;
        public const int DedicatedThreadTaskUnhandledException = -3;

        public const int SrtpDecryptionAccessViolation = -4;
        public const int VideoDecoderHostDisposeAccessViolation = -5;

        public const int DewarperFatalException = -7;
        public const int BitmapScalingAccessViolation = -8;

        public const int EncoderFrameConversionAccessViolation = -11;
        public const int EncoderFrameEncodingAccessViolation = -12;

        public const int VideoProcessorAccessViolation = -13;
        public const int VideoProcessorUnhandledException = -14;

        public const int RescalingSoftwareAccessViolation = -16;
        public const int ImageRotationAccessViolation = -17;

        public const int RendererUpdateOutOfMemory = -50;
        public const int RendererUpdateAccessViolation = -51;
        public const int RenderingFailureAccessViolation = -52;

        public static readonly MediaDomainCrashHandler Instance = new MediaDomainCrashHandler();

        /// <summary>
        /// Unless an AccessViolationException is passed, the process is terminated only when this
        /// is true.
        /// </summary>
        public bool CanTerminateProcess { get; set; }

        public event EventHandler<ShutdownEventArgs> Shutdown;

        /// <summary> Logs a crash and takes approriate action to gracefully shutdown the host. </summary>
        /// <param name="reason"> Notification reason. </param>
        /// <param name="exitCode"> Exit code to exit with. </param>
        /// <param name="exception"> Fault along with the crash. Set to null if none. </param>
        public void NotifyCrash(ShutdownReason reason, int exitCode = 0, Exception exception = null)
        {
            NotifyShutdown(reason, null, exitCode, exception, m_currentMediaDomain, true);
        }

        /// <summary> Called when DestroyServiceDomain has completed </summary>
        public void NotifyServiceDomainDisposed()
        {
            // The domain is resolved again here and falls back to the process id when the service
            // domain cannot be read.
            NotifyShutdown(ShutdownReason.ServiceDomainDisposed, null, 0, null, ResolveMediaDomain(), true);
        }

        public void NotifyServiceDomainDisposing(string mediaDomain, string detailedReason, bool displayExceptionAsWarning, Exception exception = null)
        {
            NotifyShutdown(ShutdownReason.ServiceDomainDisposing, detailedReason, 0, exception, mediaDomain, displayExceptionAsWarning);
        }

        private void NotifyShutdown(ShutdownReason reason, string detailedReason, int exitCode, Exception exception, string mediaDomain, bool displayExceptionAsWarning, Process subProcess = null)
        {
            // Subscribers hear of the shutdown before any logging or dump work, even for reasons
            // that end up only logged.
            Shutdown.Raise(null, new ShutdownEventArgs(exception, reason));

            bool outOfDomain = false;

            try
            {
                // Set at the start of the try, so that if logging later throws, the termination
                // step below still sees this value.
                outOfDomain = !GlobalServiceHost.IsServiceHostSet;

                // Only Refresh, Destroyed and HardwareDecodingDriverFailure skip this branch when
                // no subprocess is given, and no caller in this class passes one.
                if (reason.IsFatal() || subProcess != null)
                {
                    string message = $"Media domain '{mediaDomain}' is shutting down. (reason={reason.ToStringWithDetails(detailedReason)} exitcode={exitCode}){Environment.NewLine}";
                    try
                    {
                        var md = MemoryDumpManager.DefaultManager;
                        DumpCreationResult dump;
                        // A subprocess dump targets that process, and a ThreadFreeze reason calls
                        // the overload taking true. Otherwise the dump is built around the
                        // exception.
                        if (subProcess != null)
                        {
                            dump = md.CreateDump(subProcess, exception);
                        }
                        else if (reason.IsTimeout())
                        {
                            dump = md.CreateDump(true);
                        }
                        else
                        {
                            dump = md.CreateDump(exception);
                        }

                        m_logger.Fatal?.Trace(
                            exception,
                            message + (dump.DumpCaptured
                                ? "A crash dump was created at " + dump.OutputFileOrFolder
                                : "No crash dump was collected. You can enable them in the errorHandling section of the GeneralSettings.gconfig [<errorHandling EnableDump=\"true\" />]") + ShowExceptionPresenceInLog(exception));
                    }
                    catch (Exception inner)
                    {
                        // A failure to dump is logged, with the dump error as detail, instead of
                        // escaping, so the termination step still runs.
                        m_logger.Fatal?.Trace(new TraceEntry(
                            exception,
                            message + "A crash dump could not be collected due to an unhandled exception...").SetDetailedMessage("Dump creation exception:" + Environment.NewLine + inner));
                    }
                }
                else
                {
                    // The level is Warning only when an exception exists and the caller asked for
                    // it, so NotifyServiceDomainDisposed, which passes no exception, logs at
                    // Error.
                    Lantedor.Diagnostics.Logging.Core.LogSeverity severity = exception != null && displayExceptionAsWarning
                        ? Lantedor.Diagnostics.Logging.Core.LogSeverity.Warning
                        : Lantedor.Diagnostics.Logging.Core.LogSeverity.Error;

                    // Non-Exception logging for other crash types
                    m_logger.Trace(
                        severity,
                        new TraceEntry(exception, "'{0}' - Shutdown (reason={1} exitcode={2}){3}", mediaDomain, reason.ToStringWithDetails(detailedReason), exitCode, ShowExceptionPresenceInLog(exception)));
                    // Non-fatal reasons stop here and never reach the exit logic.
                    return;
                }
            }
            catch (Exception)
            {
                // A logging failure during a disposed notice ends handling without termination.
                if (reason == ShutdownReason.ServiceDomainDisposed)
                {
                    return;
                }

                // Otherwise the code is shifted to mark the logging failure: -4 becomes -1004, and
                // 0 becomes -1000.
                exitCode -= 1000;
            }

            if (CanTerminateProcess || exception is AccessViolationException)
            {
                // Non-negative codes, or an out-of-domain process, first ask the service host to
                // destroy this domain and wait up to five seconds. In-domain processes with a
                // negative code skip that and exit directly.
                if (exitCode >= 0 || outOfDomain)
                {
                    ////WARNING: The media domain may be terminated by the monitors and the recorder while we are here waiting for the service domain to complete its jobs.
                    ///Make sure that this domain is gone as fast as possible
                    bool doneBeforeTimeout = GlobalServiceHost.ServiceHostProxy
                        .BeginDestroyServiceDomain(GlobalServiceHost.ServiceDomain.ServiceDomainId, callback: null, asyncState: null)
                        .AsyncWaitHandle
                        .WaitOne(1000 * 5);

                    // In-domain processes with a non-negative code return after the wait without
                    // exiting.
                    if (outOfDomain)
                    {
                        m_logger.TraceWarning("DestroyServiceDomain " + (doneBeforeTimeout ? "completed" : "timed out") + ". Will exit");
                        // Example: exit code 0 becomes -10000 and -4 becomes -10004, keeping these
                        // exits apart from the crash codes above.
                        exitCode -= 10000;
                        Environment.Exit(exitCode);
                    }
                }
                else
                {
                    Environment.Exit(exitCode);
                }
            }
        }

        private static string ResolveMediaDomain()
        {
            try
            {
                return GlobalServiceHost.ServiceDomain.ServiceDomainId;
            }
            catch (Exception)
            {
                // Any failure reading the service domain falls back to the current process id,
                // formatted with the invariant culture.
                return Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture);
            }
        }

        private MediaDomainCrashHandler()
        {
            m_currentMediaDomain = ResolveMediaDomain();
            m_logger = GlobalLogManager.CreateInstanceLogger(this, m_currentMediaDomain);
        }

        private static string ShowExceptionPresenceInLog(Exception exception)
        {
            if (exception != null)
            {
                return "...";
            }

            return string.Empty;
        }

        private readonly ILogger m_logger;
        private readonly string m_currentMediaDomain;
    }
}
