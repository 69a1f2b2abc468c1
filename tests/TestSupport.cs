using System;
using System.IO;
using Lantedor.Diagnostics.Logging;
using Xunit;

// Tests share the crash handler, class loggers, configuration and the log output.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lantedor.Media.Common.Tests
{
    /// <summary>
    /// Collects what every logger writes until disposed.
    /// </summary>
    internal sealed class LogCapture : IDisposable
    {
        private readonly TextWriter m_previous = GlobalLogManager.Output;
        private readonly StringWriter m_writer = new StringWriter();

        public LogCapture()
        {
            GlobalLogManager.Output = TextWriter.Synchronized(m_writer);
        }

        public string Text => m_writer.ToString();

        public void Dispose()
        {
            GlobalLogManager.Output = m_previous;
        }
    }
}
