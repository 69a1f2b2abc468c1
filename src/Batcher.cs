using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Concurrency.Tasks;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Timing;
using Lantedor.Threading;
using Lantedor.Threading.Tasks;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Represents list of items that shouldbe processed as a batch.
    /// </summary>
    /// <typeparam name="T">The type of the operation.</typeparam>
    public abstract class Batcher<T> : Loggable
    {
        /// <summary>
        /// The queue is inline-invoked. It disposes any leftover items when T is disposable, so
        /// items still queued at disposal are not leaked.
        /// </summary>
        private readonly AsyncQueue<T> m_operations = new AsyncQueue<T>();
        private readonly CancellationTokenSource m_disposeTokenSource = new CancellationTokenSource();
        private DateTime m_lastProcessing;
        private readonly TimeSpan m_minimumUpdateInterval;
        private Task m_batch;
        /// <summary>
        /// This is set only by FlushAndDispose and is read in OnDispose to decide whether leftover
        /// items reach OnBatchCompleted.
        /// </summary>
        private bool m_flushOnDispose;

        /// <summary>
        /// Initializes an instance of the <see cref="Batcher{T}"/> class.
        /// </summary>
        /// <param name="minimumUpdateInterval">The minimum interval that will be time between two batch processing is completed.</param>
        protected Batcher(TimeSpan minimumUpdateInterval)
        {
            if (minimumUpdateInterval < TimeSpan.Zero)
            {
                throw new ArgumentException("minimumUpdateInterval should be positive.");
            }

            // Inline invocation runs continuations on the enqueuing thread, so a waiting Dequeue
            // can resume synchronously inside AddToBatch.
            m_operations.Invoker = ActionInvoker.Inline;
            m_operations.DisposeIgnoredItems = typeof(IDisposable).IsAssignableFrom(typeof(T));
            m_minimumUpdateInterval = minimumUpdateInterval;
            // The processing loop starts in the constructor, before any derived constructor body
            // has run. A batch could therefore reach OnBatchCompleted before the subclass fields
            // are set, if items are added that early.
            m_batch = StartBatchProcessing(m_disposeTokenSource.Token);
        }

        /// <summary>
        /// Dispose the batcher and batch task, mark cotaining objects ready to be collected.
        /// </summary>
        protected override void OnDispose()
        {
            // Cancelling first releases the pending delay or dequeue. The wait below then ends,
            // and the queue is not disposed while it is still being read.
            m_disposeTokenSource.Cancel();
            try
            {
                // Wait for batch to stop.
                m_batch.WaitOrRethrow();
            }
            catch (OperationCanceledException)
            {
                // expected.
            }

            // Flush batch to caller if requested.
            if (m_flushOnDispose)
            {
                // Dequeue items in batch.
                List<T> items = new List<T>();
                // This drains only what the loop left behind. The loop has already stopped, so no
                // item goes to two batches.
                while (m_operations.TryDequeue(out T t))
                {
                    items.Add(t);
                }

                // Let the listener knows about the last item of the batch.
                if (items.Any())
                {
                    OnBatchCompleted(items);
                }
            }

            // This runs after the flush, so any items that were not flushed are disposed by the
            // queue when T is disposable.
            m_operations.Dispose();
            base.OnDispose();
        }

        /// <summary>
        /// Add a new item to the batch.
        /// </summary>
        /// <param name="item">The item.</param>
        public void AddToBatch(T item)
        {
            ThrowIfDisposed("Batcher");
            m_operations.Enqueue(item);
        }

        /// <summary>
        /// Flushes current batch to caller before disposing batch.
        /// </summary>
        public void FlushAndDispose()
        {
            // The flag must be set before Dispose, because OnDispose reads it.
            m_flushOnDispose = true;
            Dispose();
        }

        /// <summary>
        /// Method to override to execute something when a new batch is created.
        /// </summary>
        protected abstract void OnBatchCompleted(List<T> batch);

        private Task StartBatchProcessing(CancellationToken disposeToken)
        {
            return TaskEx.OnException(
                BatchProcessing(disposeToken),
                e =>
                {
                    // Cancellation and errors raised during disposal end the loop. Any other error
                    // is logged and the loop restarts with the same token, so a throwing
                    // OnBatchCompleted does not stop batching.
                    if (e is TaskCanceledException || IsDisposed)
                    {
                        return;
                    }

                    Logger.Warning?.Trace(e, "Error while batch processing...");
                    m_batch = StartBatchProcessing(disposeToken);
                });
        }

        private async Task BatchProcessing(CancellationToken disposeToken)
        {
            while (!IsDisposed)
            {
                // The throttle runs before waiting for an item. Once an item arrives after a quiet
                // period, it is sent at once with everything queued behind it.
                await NextBatchAsync(disposeToken);
                var element = await m_operations.Dequeue().WithCancellation(disposeToken);
                List<T> items = new List<T>
                {
                    element
                };
                // Everything queued at this moment joins the batch, so each batch holds at least
                // one item.
                while (m_operations.TryDequeue(out T t))
                {
                    items.Add(t);
                }

                OnBatchCompleted(items);
            }
        }

        private async Task NextBatchAsync(CancellationToken disposeToken)
        {
            // m_lastProcessing starts at DateTime.MinValue, so the first pass never waits.
            // Example: with a 500 ms interval, if only 200 ms have passed since the last start,
            // the wait is 300 ms.
            var lastUpdateInterval = TimeProvider.Current.UtcNow - m_lastProcessing;
            TimeSpan delayNeeded = TimeSpan.Zero;
            if (lastUpdateInterval < m_minimumUpdateInterval)
            {
                delayNeeded = m_minimumUpdateInterval - lastUpdateInterval;
            }

            if (delayNeeded > TimeSpan.Zero)
            {
                await TimeProvider.Current.Delay(delayNeeded, disposeToken);
            }

            // The timestamp is taken when the wait ends, before the dequeue. The interval is
            // therefore measured between batch starts, not between batch completions.
            m_lastProcessing = TimeProvider.Current.UtcNow;
        }
    }
}
