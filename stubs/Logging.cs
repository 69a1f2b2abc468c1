// Stand-in for Lantedor.Diagnostics.Logging, which can't be had here. Each logger has its own
// enabled severities (Info and above at first) and writes enabled entries as text lines to
// GlobalLogManager.Output.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Lantedor.Diagnostics.Logging.Core;
using Lantedor.Utils;

namespace Lantedor.Diagnostics.Logging.Core
{
    public enum LogSeverity
    {
        Debug,
        Performance,
        Info,
        Warning,
        Error,
        Fatal
    }
}

namespace Lantedor.Diagnostics.Logging
{
    public interface ILogger
    {
        string FullName { get; }
        EnabledLogger? Debug { get; }
        EnabledLogger? Warning { get; }
        EnabledLogger? Fatal { get; }
        bool IsSeverityEnabled(LogSeverity severity);
        EnabledLogger? FromLogSeverity(LogSeverity severity);
        void Trace(LogSeverity severity, TraceEntry entry);
        void TraceWarning(string message);

        /// <summary>
        /// Logs the time elapsed until the result is disposed.
        /// </summary>
        IDisposable TraceStopWatch(string name);
    }

    public sealed class TraceEntry
    {
        public TraceEntry(Exception exception, string message)
        {
            Exception = exception;
            Message = message;
        }

        public TraceEntry(Exception exception, string format, params object[] args)
            : this(exception, string.Format(format, args))
        {
        }

        public Exception Exception { get; }
        public string Message { get; }
        public string DetailedMessage { get; private set; }
        public string Tag { get; internal set; }

        public TraceEntry SetDetailedMessage(string detailedMessage)
        {
            DetailedMessage = detailedMessage;
            return this;
        }
    }

    /// <summary>
    /// A logger bound to one severity, and to a tag that is written with each entry.
    /// </summary>
    public readonly struct EnabledLogger
    {
        private readonly ILogger m_logger;
        private readonly LogSeverity m_severity;
        private readonly string m_tag;

        public EnabledLogger(ILogger logger, LogSeverity severity, string tag)
        {
            m_logger = logger;
            m_severity = severity;
            m_tag = tag;
        }

        public void Trace(string message)
        {
            Trace(new TraceEntry(null, message));
        }

        public void Trace(Exception exception, string message)
        {
            Trace(new TraceEntry(exception, message));
        }

        public void Trace(TraceEntry entry)
        {
            entry.Tag = entry.Tag ?? m_tag;
            m_logger.Trace(m_severity, entry);
        }
    }

    public sealed class Logger : ILogger
    {
        private readonly bool[] m_enabled = new bool[Enum.GetValues(typeof(LogSeverity)).Length];

        public Logger(string fullName)
        {
            FullName = fullName;
            for (var severity = LogSeverity.Info; severity <= LogSeverity.Fatal; severity++)
            {
                m_enabled[(int)severity] = true;
            }
        }

        public string FullName { get; }
        public EnabledLogger? Debug => FromLogSeverity(LogSeverity.Debug);
        public EnabledLogger? Warning => FromLogSeverity(LogSeverity.Warning);
        public EnabledLogger? Fatal => FromLogSeverity(LogSeverity.Fatal);

        public void SetSeverityEnabled(LogSeverity severity, bool enabled)
        {
            m_enabled[(int)severity] = enabled;
        }

        public bool IsSeverityEnabled(LogSeverity severity)
        {
            return m_enabled[(int)severity];
        }

        public EnabledLogger? FromLogSeverity(LogSeverity severity)
        {
            return IsSeverityEnabled(severity) ? new EnabledLogger(this, severity, null) : (EnabledLogger?)null;
        }

        public void Trace(LogSeverity severity, TraceEntry entry)
        {
            if (!IsSeverityEnabled(severity))
            {
                return;
            }

            var line = $"{DateTime.Now.ToLogTime()} {severity} {FullName}{(entry.Tag != null ? " [" + entry.Tag + "]" : "")}: {entry.Message}";
            if (entry.Exception != null)
            {
                line += Environment.NewLine + entry.Exception;
            }

            if (entry.DetailedMessage != null)
            {
                line += Environment.NewLine + entry.DetailedMessage;
            }

            GlobalLogManager.Write(line);
        }

        public void TraceWarning(string message)
        {
            Trace(LogSeverity.Warning, new TraceEntry(null, message));
        }

        public IDisposable TraceStopWatch(string name)
        {
            return new StopWatchTrace(this, name);
        }

        private sealed class StopWatchTrace : IDisposable
        {
            private readonly Logger m_logger;
            private readonly string m_name;
            private readonly Stopwatch m_stopwatch = Stopwatch.StartNew();

            public StopWatchTrace(Logger logger, string name)
            {
                m_logger = logger;
                m_name = name;
            }

            public void Dispose()
            {
                m_logger.Trace(LogSeverity.Performance, new TraceEntry(null, $"{m_name} took {m_stopwatch.Elapsed.ToLogSpan()}"));
            }
        }
    }

    public static class GlobalLogManager
    {
        private static readonly ConcurrentDictionary<string, Logger> s_classLoggers = new ConcurrentDictionary<string, Logger>();
        private static readonly object s_writeLock = new object();

        /// <summary>
        /// Where every logger writes its lines; standard error unless replaced.
        /// </summary>
        public static TextWriter Output { get; set; } = Console.Error;

        /// <summary>
        /// One logger per class, named after its full name.
        /// </summary>
        public static ILogger GetClassLogger(Type type)
        {
            return s_classLoggers.GetOrAdd(type.FullName, name => new Logger(name));
        }

        /// <summary>
        /// A new logger named after the instance's class, with the name after a '#'.
        /// </summary>
        public static ILogger CreateInstanceLogger(object instance, string name)
        {
            return new Logger(instance.GetType().FullName + "#" + name);
        }

        internal static void Write(string line)
        {
            lock (s_writeLock)
            {
                Output.WriteLine(line);
            }
        }
    }

    /// <summary>
    /// Base of the disposable classes that log under their own class name.
    /// </summary>
    public abstract class Loggable : IDisposable
    {
        private int m_disposed;

        protected Loggable()
        {
            Logger = GlobalLogManager.GetClassLogger(GetType());
        }

        protected ILogger Logger { get; }

        public bool IsDisposed => Volatile.Read(ref m_disposed) != 0;

        public void Dispose()
        {
            if (Interlocked.Exchange(ref m_disposed, 1) == 0)
            {
                OnDispose();
            }
        }

        protected void ThrowIfDisposed(string name)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(name);
            }
        }

        protected virtual void OnDispose()
        {
        }
    }
}
