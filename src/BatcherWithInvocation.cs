using System;
using System.Collections.Generic;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Represents list of items that shouldbe processed as a batch where New batch
    /// is handled by an <see cref="Action{T}"/> that takes a list of T.
    /// </summary>
    /// <typeparam name="T">The type of the operation.</typeparam>
    public class BatcherWithInvocation<T> : Batcher<T>
    {
        private readonly Action<List<T>> m_batchCompletedHandler;

        /// <summary>
        /// Initializes an instance of the <see cref="BatcherWithInvocation{T}"/> class.
        /// </summary>
        /// <param name="batchCompletedHandler">An action to call when a new batch is ready.</param>
        /// <param name="minimumUpdateInterval">The minimum interval that will be time between two batch processing is completed.</param>
        public BatcherWithInvocation(Action<List<T>> batchCompletedHandler, TimeSpan minimumUpdateInterval)
            : base(minimumUpdateInterval)
        {
            // A null handler is rejected. The base class has already started its loop at this
            // point, but no batch can form until items are added.
            Guard.ArgumentNotNull(batchCompletedHandler, nameof(batchCompletedHandler));
            m_batchCompletedHandler = batchCompletedHandler;
        }

        /// <summary>
        /// Executes the handler when a new batch is ready.
        /// </summary>
        protected override void OnBatchCompleted(List<T> batch)
        {
            // The handler runs on the batching loop. If it throws, the error is logged and the
            // loop restarts, and that batch is lost.
            m_batchCompletedHandler(batch);
        }
    }
}
