// Stand-in for Lantedor.Diagnostics.Performance and .Net, which can't be had here. It samples
// this machine's CPU, memory and network use from /proc, about once a second while in use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Lantedor.Diagnostics.Performance
{
    public class CpuUsageEventArgs : EventArgs
    {
        public CpuUsageEventArgs(double usage)
        {
            Usage = usage;
        }

        /// <summary>
        /// The machine's CPU use over the last sample, in percent.
        /// </summary>
        public double Usage { get; }
    }

    public sealed class CpuWatcher
    {
        private readonly object m_lock = new object();
        private int m_users;
        private Timer m_timer;
        private (long Idle, long Total) m_last;

        public static CpuWatcher Instance { get; } = new CpuWatcher();

        public event EventHandler<CpuUsageEventArgs> CpuUsageCheck;

        /// <summary>
        /// Sampling runs while at least one user has started and not stopped.
        /// </summary>
        public void StartUsing()
        {
            lock (m_lock)
            {
                if (m_users++ == 0)
                {
                    m_last = ReadCpuTimes();
                    m_timer = new Timer(_ => Sample(), null, 1000, 1000);
                }
            }
        }

        public void StopUsing()
        {
            lock (m_lock)
            {
                if (m_users > 0 && --m_users == 0)
                {
                    m_timer.Dispose();
                    m_timer = null;
                }
            }
        }

        private void Sample()
        {
            double usage;
            lock (m_lock)
            {
                var now = ReadCpuTimes();
                long total = now.Total - m_last.Total;
                long idle = now.Idle - m_last.Idle;
                m_last = now;
                if (m_timer == null || total <= 0)
                {
                    return;
                }

                usage = 100.0 * (total - idle) / total;
            }

            CpuUsageCheck.Raise(this, new CpuUsageEventArgs(usage));
        }

        /// <summary>
        /// The first line of /proc/stat: user, nice, system, idle, iowait, irq, softirq and steal
        /// times; idle and iowait count as idle.
        /// </summary>
        private static (long Idle, long Total) ReadCpuTimes()
        {
            var times = File.ReadLines("/proc/stat").First()
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Skip(1).Take(8).Select(long.Parse).ToArray();
            return (times[3] + times[4], times.Sum());
        }
    }

    public sealed class MemorySample
    {
        public MemorySample(double usage)
        {
            Usage = usage;
        }

        /// <summary>
        /// The machine's memory in use, in percent.
        /// </summary>
        public double Usage { get; }
    }

    public sealed class MemoryCompute : IDisposable
    {
        private readonly List<MemorySample> m_samples = new List<MemorySample>();

        /// <summary>
        /// Takes a sample of the machine's memory use and returns the samples so far.
        /// </summary>
        public IReadOnlyList<MemorySample> MemoryCheck()
        {
            var info = File.ReadLines("/proc/meminfo")
                .Select(line => line.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries))
                .ToDictionary(parts => parts[0], parts => long.Parse(parts[1]));
            double total = info["MemTotal"];
            var sample = new MemorySample(100.0 * (total - info["MemAvailable"]) / total);
            lock (m_samples)
            {
                m_samples.Add(sample);
                return m_samples.ToArray();
            }
        }

        public void Dispose()
        {
            lock (m_samples)
            {
                m_samples.Clear();
            }
        }
    }
}

namespace Lantedor.Diagnostics.Net
{
    public class NetworkWatcherEventArgs : EventArgs
    {
        public NetworkWatcherEventArgs(int received, int sent)
        {
            Received = received;
            Sent = sent;
        }

        /// <summary>
        /// Bytes received and sent on all the machine's interfaces since the last sample.
        /// </summary>
        public int Received { get; }
        public int Sent { get; }
    }

    public sealed class NetworkWatcher
    {
        private const string DevicesFile = "/proc/net/dev";
        private readonly object m_lock = new object();
        private EventHandler<NetworkWatcherEventArgs> m_handlers;
        private Timer m_timer;
        private (long Received, long Sent) m_last;

        public static NetworkWatcher Instance { get; } = new NetworkWatcher();

        public bool IsNetworkInformationAvailable => File.Exists(DevicesFile);

        /// <summary>
        /// Sampling runs while the event has subscribers.
        /// </summary>
        public event EventHandler<NetworkWatcherEventArgs> NetworkUsageCheck
        {
            add
            {
                lock (m_lock)
                {
                    m_handlers += value;
                    if (m_timer == null)
                    {
                        m_last = ReadTotals();
                        m_timer = new Timer(_ => Sample(), null, 1000, 1000);
                    }
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_handlers -= value;
                    if (m_handlers == null && m_timer != null)
                    {
                        m_timer.Dispose();
                        m_timer = null;
                    }
                }
            }
        }

        private void Sample()
        {
            EventHandler<NetworkWatcherEventArgs> handlers;
            NetworkWatcherEventArgs args;
            lock (m_lock)
            {
                var now = ReadTotals();
                args = new NetworkWatcherEventArgs((int)(now.Received - m_last.Received), (int)(now.Sent - m_last.Sent));
                m_last = now;
                handlers = m_handlers;
            }

            handlers.Raise(this, args);
        }

        /// <summary>
        /// /proc/net/dev has two header lines, then "name: rx-bytes ... (8 fields) tx-bytes ...".
        /// </summary>
        private static (long Received, long Sent) ReadTotals()
        {
            long received = 0, sent = 0;
            foreach (var line in File.ReadLines(DevicesFile).Skip(2))
            {
                var fields = line.Substring(line.IndexOf(':') + 1)
                    .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                received += long.Parse(fields[0]);
                sent += long.Parse(fields[8]);
            }

            return (received, sent);
        }
    }
}
