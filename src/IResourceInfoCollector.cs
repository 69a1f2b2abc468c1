using System;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Interface to simplify the collection of resource information.
    /// </summary>
    public interface IResourceInfoCollector : IDisposable
    {
        /// <summary>
        /// Disposable, so release the collector once sampling ends.
        /// </summary>
        double CpuUsage { get; }
        double MemoryUsage { get; }
        int NetworkReceived { get; }
        int NetworkSent { get; }
    }
}
