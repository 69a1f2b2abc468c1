/*
 * Tests two async helpers through their observable effects. BatcherWithInvocation gathers added
 * items into lists and passes them to a handler on a background thread. The tests collect those
 * lists in a BlockingCollection and wait with timeouts. MonitoredAwait returns a task's result or
 * rethrows its exception, and it writes a trace through the given logger while it waits. Log
 * output is read from a LogCapture, which holds the log text written while it is open.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Logging.Core;
using Xunit;

namespace Lantedor.Media.Common.Tests
{
    public class BatchingTests
    {
        private sealed class Item : IDisposable
        {
            public bool IsDisposed { get; private set; }
            public void Dispose() => IsDisposed = true;
        }

        [Fact]
        public void DeliversThrottledBatchesAndFlushesTheRestOnDispose()
        {
            var batches = new BlockingCollection<List<int>>();
            // With a 500 ms interval, the first item is delivered alone and at once. Later items
            // are held back until the interval has passed.
            var batcher = new BatcherWithInvocation<int>(batches.Add, TimeSpan.FromMilliseconds(500));

            batcher.AddToBatch(1);
            Assert.True(batches.TryTake(out var first, 5000));
            // Timing starts only after the first batch arrives, so the next measurement covers the
            // throttling delay alone.
            var stopwatch = Stopwatch.StartNew();
            batcher.AddToBatch(2);
            batcher.AddToBatch(3);
            Assert.True(batches.TryTake(out var second, 5000));
            // The check asks for 300 ms rather than the full 500 ms. This leaves room for timer
            // and scheduling jitter on the test machine.
            Assert.True(stopwatch.ElapsedMilliseconds >= 300, $"second batch after {stopwatch.ElapsedMilliseconds} ms");

            batcher.AddToBatch(4);
            // FlushAndDispose hands the pending item to the handler before it returns. The TryTake
            // below therefore uses a zero timeout.
            batcher.FlushAndDispose();
            Assert.True(batches.TryTake(out var flushed, 0));

            Assert.Equal(new[] { 1 }, first);
            Assert.Equal(new[] { 2, 3 }, second);
            Assert.Equal(new[] { 4 }, flushed);
            // After disposal the batcher refuses new items instead of dropping them silently.
            Assert.Throws<ObjectDisposedException>(() => batcher.AddToBatch(5));
        }

        [Fact]
        public void KeepsBatchingAfterTheHandlerThrows()
        {
            var batches = new BlockingCollection<List<int>>();
            int calls = 0;
            using (var log = new LogCapture())
            {
                // The handler throws only on its first call. This checks that one failure does not
                // stop later batches.
                var batcher = new BatcherWithInvocation<int>(batch =>
                {
                    if (Interlocked.Increment(ref calls) == 1)
                    {
                        throw new InvalidOperationException("handler failed");
                    }

                    batches.Add(batch);
                }, TimeSpan.Zero);

                batcher.AddToBatch(1);
                // The test waits until the first failure has been logged before adding item 2. If
                // 1 and 2 shared a batch, the throwing call would lose both, and the [2] assertion
                // could not hold.
                SpinWait.SpinUntil(() => log.Text.Contains("handler failed"), 5000);
                batcher.AddToBatch(2);
                Assert.True(batches.TryTake(out var batch, 5000));
                Assert.Equal(new[] { 2 }, batch);
                // The handler's exception reaches the log under this prefix and is not rethrown to
                // the caller of AddToBatch.
                Assert.Contains("Error while batch processing", log.Text);
                batcher.Dispose();
            }
        }

        [Fact]
        public void DisposeWithoutFlushDisposesTheItemsLeft()
        {
            var delivered = new BlockingCollection<List<Item>>();
            // The 30 s interval keeps the second item pending, so Dispose runs while it is still
            // waiting.
            var batcher = new BatcherWithInvocation<Item>(delivered.Add, TimeSpan.FromSeconds(30));
            batcher.AddToBatch(new Item());
            Assert.True(delivered.TryTake(out _, 5000));

            var left = new Item();
            batcher.AddToBatch(left);
            // A plain Dispose, unlike FlushAndDispose, does not deliver the pending batch. It
            // disposes the IDisposable items that were left, which the next two assertions show.
            batcher.Dispose();

            Assert.True(left.IsDisposed);
            Assert.Empty(delivered);
        }

        [Fact]
        public void RefusesANegativeIntervalOrNoHandler()
        {
            // A negative interval is rejected. TimeSpan.Zero, as used above, is accepted.
            Assert.Throws<ArgumentException>(() => new BatcherWithInvocation<int>(_ => { }, TimeSpan.FromSeconds(-1)));
            Assert.Throws<ArgumentNullException>(() => new BatcherWithInvocation<int>(null, TimeSpan.Zero));
        }
    }

    public class MonitoredAwaitTests
    {
        [Fact]
        public async Task ReturnsTheResultAndTracesWhileWaiting()
        {
            var logger = (Logger)GlobalLogManager.CreateInstanceLogger(this, "await");
            // Debug is enabled on this instance logger, so the wait traces are written at Debug
            // severity.
            logger.SetSeverityEnabled(LogSeverity.Debug, true);
            var source = new TaskCompletionSource<int>();
            using (var log = new LogCapture())
            {
                // The 50 ms trace interval against a 400 ms delay gives the monitor several
                // chances to log "Loading [" before the result arrives.
                var awaiting = source.Task.MonitoredAwait(logger, TimeSpan.FromMilliseconds(50), CancellationToken.None, "Loading");
                await Task.Delay(400);
                source.SetResult(42);

                Assert.Equal(42, await awaiting);
                Assert.Contains("Debug " + logger.FullName + ": Loading [", log.Text);
            }
        }

        [Fact]
        public async Task RethrowsTheTasksOwnException()
        {
            var interval = TimeSpan.FromMilliseconds(20);
            var faulted = Task.FromException<int>(new InvalidOperationException());
            // A null logger is accepted. Both the generic and the non-generic overloads surface
            // the original InvalidOperationException and not an AggregateException.
            await Assert.ThrowsAsync<InvalidOperationException>(() => faulted.MonitoredAwait(null, interval, CancellationToken.None, "generic"));
            await Assert.ThrowsAsync<InvalidOperationException>(() => ((Task)faulted).MonitoredAwait(null, interval, CancellationToken.None, "done"));

            var pending = new TaskCompletionSource<bool>();
            // The task is cancelled only after 100 ms, so the cancellation happens while the
            // monitor is already waiting, not before it starts.
            var awaiting = ((Task)pending.Task).MonitoredAwait(null, interval, CancellationToken.None, "pending");
            await Task.Delay(100);
            pending.SetCanceled();
            await Assert.ThrowsAsync<TaskCanceledException>(() => awaiting);
        }

        [Fact]
        public async Task CancellationStopsWaitingButNotTheTask()
        {
            var never = new TaskCompletionSource<int>();
            using (var cancellation = new CancellationTokenSource(200))
            {
                // ThrowsAnyAsync also accepts subclasses such as TaskCanceledException. The token
                // fires after 200 ms while the task never completes.
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() =>
                    never.Task.MonitoredAwait(null, TimeSpan.FromMilliseconds(20), cancellation.Token, "never"));
            }

            // Cancelling the token ends only the wait. The monitored task is left unfinished.
            Assert.False(never.Task.IsCompleted);
        }
    }
}
