using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Timing;
using Lantedor.Threading.Tasks;
using Lantedor.Utils;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Extension methods for monitoring and running tasks
    /// </summary>
    public static class MonitoredAwaitExtension
    {
        /// <summary>
        /// Extension method to allow to await a task with logging to avoid getting the upper hand.
        /// </summary>
        /// <typeparam name="T"> Type class to await </typeparam>
        /// <param name="task"> Task to await </param>
        /// <param name="logger"> Logger to write to</param>
        /// <param name="pollingInterval"> Polling interval</param>
        /// <param name="ct"> Cancellation token</param>
        /// <param name="taskName"> Name of the task</param>
        /// <returns> Result of task</returns>
        public static async Task<T> MonitoredAwait<T> (this Task<T> task, ILogger logger, TimeSpan pollingInterval, CancellationToken ct, string taskName)
        {
            // A task that has already finished returns or rethrows at once, with no stopwatch
            // trace and no polling delay created.
            if (task.IsCompleted)
            {
                // Task is already done, no need to bother with continous polling.
                return task.GetResultOrRethrow();
            }

            // Trace to indicate that we are starting a new task
            using (logger?.TraceStopWatch(taskName))
            {
                var stopwatch = Stopwatch.StartNew();
                while (true)
                {
                    // The delay only bounds each wait so progress can be logged; it never cancels
                    // the awaited task, which keeps running after cancellation.
                    Task waitResult = await Task.WhenAny(task, TimeProvider.Current.Delay(pollingInterval, ct));
                    if (waitResult == task)
                    {
                        return task.GetResultOrRethrow();
                    }

                    // A cancelled delay completes without throwing out of WhenAny, so cancellation
                    // is surfaced here; on an unset token the loop continues until the task ends.
                    ct.ThrowIfCancellationRequested();
                    // Logged once per polling interval, e.g. a 2 s interval on a 7 s task gives
                    // three traces before the task completes.
                    logger?.Debug?.Trace($"{taskName} [{stopwatch.Elapsed.ToLogSpan()}]");
                }
            }
        }
        /// <summary>
        /// Extension method to monitor a task using the specified pollingInterval.
        /// </summary>
        /// <param name="task"> Task to monitor</param>
        /// <param name="logger"> Logger to write to</param>
        /// <param name="pollingInterval"> Polling interval</param>
        /// <param name="ct"> Cancellation token</param>
        /// <param name="taskName"> Name of the task</param>
        public static async Task MonitoredAwait(this Task task, ILogger logger, TimeSpan pollingInterval, CancellationToken ct, string taskName)
        {
            // Task is already done, no need to bother with continous polling.
            if (task.IsCompleted)
            {
                task.WaitOrRethrow();
                return;
            }

            // Trace to indicate that we are starting a new task
            using (logger?.TraceStopWatch(taskName))
            {
                var stopwatch = Stopwatch.StartNew();
                while (true)
                {
                    // Same pattern as the generic overload; a faulted or cancelled task rethrows.
                    Task waitResult = await Task.WhenAny(task, TimeProvider.Current.Delay(pollingInterval, ct));
                    if (waitResult == task)
                    {
                        task.WaitOrRethrow();
                        return;
                    }

                    // Cancellation stops waiting only; the monitored task is not cancelled.
                    ct.ThrowIfCancellationRequested();
                    logger?.Debug?.Trace($"{taskName} [{stopwatch.Elapsed.ToLogSpan()}]");
                }
            }
        }
    }
}
