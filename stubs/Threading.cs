// Stand-in for Lantedor.Threading, Lantedor.Concurrency and Lantedor.Diagnostics.Timing (queue,
// task helpers, time), which can't be had here. Only the members this library calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Lantedor.Diagnostics.Timing
{
    public sealed class TimeProvider
    {
        public static TimeProvider Current { get; } = new TimeProvider();

        public DateTime UtcNow => DateTime.UtcNow;

        public Task Delay(TimeSpan delay, CancellationToken token)
        {
            return Task.Delay(delay, token);
        }
    }
}

namespace Lantedor.Threading
{
    /// <summary>
    /// Runs the continuations of a queue; Inline runs them on the calling thread.
    /// </summary>
    public sealed class ActionInvoker
    {
        public static readonly ActionInvoker Inline = new ActionInvoker();

        public void Invoke(Action action)
        {
            action();
        }
    }

    /// <summary>
    /// A queue whose Dequeue completes when an item arrives.
    /// </summary>
    public sealed class AsyncQueue<T> : IDisposable
    {
        private readonly Queue<T> m_items = new Queue<T>();
        private readonly Queue<TaskCompletionSource<T>> m_waiters = new Queue<TaskCompletionSource<T>>();
        private bool m_disposed;

        public ActionInvoker Invoker { get; set; } = ActionInvoker.Inline;

        /// <summary>
        /// When set, Dispose disposes the items still queued.
        /// </summary>
        public bool DisposeIgnoredItems { get; set; }

        public void Enqueue(T item)
        {
            TaskCompletionSource<T> waiter = null;
            lock (m_items)
            {
                if (m_disposed)
                {
                    throw new ObjectDisposedException(nameof(AsyncQueue<T>));
                }

                if (m_waiters.Count > 0)
                {
                    waiter = m_waiters.Dequeue();
                }
                else
                {
                    m_items.Enqueue(item);
                }
            }

            if (waiter != null)
            {
                Invoker.Invoke(() => waiter.TrySetResult(item));
            }
        }

        public Task<T> Dequeue()
        {
            lock (m_items)
            {
                if (m_disposed)
                {
                    var cancelled = new TaskCompletionSource<T>();
                    cancelled.SetCanceled();
                    return cancelled.Task;
                }

                if (m_items.Count > 0)
                {
                    return Task.FromResult(m_items.Dequeue());
                }

                var waiter = new TaskCompletionSource<T>();
                m_waiters.Enqueue(waiter);
                return waiter.Task;
            }
        }

        public bool TryDequeue(out T item)
        {
            lock (m_items)
            {
                if (m_items.Count > 0)
                {
                    item = m_items.Dequeue();
                    return true;
                }
            }

            item = default(T);
            return false;
        }

        /// <summary>
        /// Cancels the waiting dequeues, and disposes the items left when DisposeIgnoredItems.
        /// </summary>
        public void Dispose()
        {
            TaskCompletionSource<T>[] waiters;
            T[] items;
            lock (m_items)
            {
                if (m_disposed)
                {
                    return;
                }

                m_disposed = true;
                waiters = m_waiters.ToArray();
                items = m_items.ToArray();
                m_waiters.Clear();
                m_items.Clear();
            }

            foreach (var waiter in waiters)
            {
                waiter.TrySetCanceled();
            }

            if (DisposeIgnoredItems)
            {
                foreach (var item in items.OfType<IDisposable>())
                {
                    item.Dispose();
                }
            }
        }
    }
}

namespace Lantedor.Threading.Tasks
{
    public static class TaskRethrowExtensions
    {
        /// <summary>
        /// Waits, and throws the task's own exception rather than an AggregateException.
        /// </summary>
        public static void WaitOrRethrow(this Task task)
        {
            task.GetAwaiter().GetResult();
        }

        public static T GetResultOrRethrow<T>(this Task<T> task)
        {
            return task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// The task's result, or a TaskCanceledException when the token fires first. The task
        /// itself goes on.
        /// </summary>
        public static async Task<T> WithCancellation<T>(this Task<T> task, CancellationToken token)
        {
            var cancelled = new TaskCompletionSource<bool>();
            using (token.Register(() => cancelled.TrySetResult(true)))
            {
                if (await Task.WhenAny(task, cancelled.Task).ConfigureAwait(false) != task)
                {
                    throw new TaskCanceledException();
                }
            }

            return await task.ConfigureAwait(false);
        }
    }
}

namespace Lantedor.Concurrency.Tasks
{
    public static class TaskEx
    {
        /// <summary>
        /// Calls the handler with the task's exception when it faults, or with a
        /// TaskCanceledException when it is cancelled.
        /// </summary>
        public static Task OnException(Task task, Action<Exception> handler)
        {
            return task.ContinueWith(t =>
                {
                    if (t.IsCanceled)
                    {
                        handler(new TaskCanceledException(t));
                    }
                    else if (t.IsFaulted)
                    {
                        handler(t.Exception.InnerException);
                    }
                },
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }
    }
}
