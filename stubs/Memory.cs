// Stand-in for Lantedor.Memory (pooled buffers and reference-counted data), which can't be had
// here. Only the members this library calls, doing the real work.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Lantedor.Memory
{
    public interface ITimedData
    {
        DateTime Timestamp { get; set; }
    }

    public interface IReferencableData
    {
        void AddReference();
        void Release();
    }

    public interface IBuffer
    {
        byte[] Data { get; }
        int DataOffset { get; set; }
        int DataSize { get; set; }
        DateTime FrameTime { get; set; }

        /// <summary>
        /// Gives the buffer back to its pool; it must not be used afterwards.
        /// </summary>
        void Release();
    }

    public interface IBufferPool
    {
        IBuffer GetBuffer(int size, string owner);
    }

    /// <summary>
    /// Hands out buffers of at least the size asked, reusing the arrays of released buffers.
    /// </summary>
    public sealed class BufferPool : IBufferPool
    {
        private readonly List<byte[]> m_free = new List<byte[]>();

        public IBuffer GetBuffer(int size, string owner)
        {
            Guard.ArgumentNotNegative(size, nameof(size));
            lock (m_free)
            {
                int index = m_free.FindIndex(array => array.Length >= size);
                if (index >= 0)
                {
                    byte[] data = m_free[index];
                    m_free.RemoveAt(index);
                    return new PooledBuffer(this, data);
                }
            }

            return new PooledBuffer(this, new byte[size]);
        }

        private void Return(byte[] data)
        {
            lock (m_free)
            {
                m_free.Add(data);
            }
        }

        private sealed class PooledBuffer : IBuffer
        {
            private readonly BufferPool m_pool;
            private int m_released;

            public PooledBuffer(BufferPool pool, byte[] data)
            {
                m_pool = pool;
                Data = data;
            }

            public byte[] Data { get; }
            public int DataOffset { get; set; }
            public int DataSize { get; set; }
            public DateTime FrameTime { get; set; }

            public void Release()
            {
                if (Interlocked.Exchange(ref m_released, 1) == 0)
                {
                    m_pool.Return(Data);
                }
            }
        }
    }

    /// <summary>
    /// Starts with one reference. The last Release, or Dispose, runs Cleanup(true) once; the
    /// finalizer runs Cleanup(false) when neither happened.
    /// </summary>
    public abstract class ReferenceCountedBase : IReferencableData, IDisposable
    {
        private int m_references = 1;
        private int m_cleanedUp;

        ~ReferenceCountedBase()
        {
            RunCleanup(false);
        }

        public void AddReference()
        {
            Interlocked.Increment(ref m_references);
        }

        public void Release()
        {
            if (Interlocked.Decrement(ref m_references) == 0)
            {
                RunCleanup(true);
            }
        }

        public void Dispose()
        {
            RunCleanup(true);
        }

        protected virtual void Cleanup(bool disposing)
        {
        }

        private void RunCleanup(bool disposing)
        {
            if (Interlocked.Exchange(ref m_cleanedUp, 1) == 0)
            {
                Cleanup(disposing);
                GC.SuppressFinalize(this);
            }
        }
    }
}
