/*
 * Keeps the latest CPU, network and memory readings. CPU and network values arrive through the
 * shared watcher singletons' events and are cached in properties, while memory is read on demand.
 * The constructor registers with the watchers and calls StartUsing; Dispose removes the same
 * handlers and balances it with StopUsing.
 */
namespace Lantedor.Media.Common
{
    using Lantedor.Diagnostics.Net;
    using Lantedor.Diagnostics.Performance;
    using System;
    using System.Linq;

    /// <summary>
    /// Collects new info about use of resources
    /// </summary>
    public class ResourceInfoCollector : IResourceInfoCollector, IDisposable
    {
        #region Fields

        private readonly MemoryCompute m_memoryCompute;

        #endregion Fields

        #region Properties

        public int NetworkSent { get; private set; }

        public int NetworkReceived { get; private set; }

        public double CpuUsage { get; private set; }

        public double MemoryUsage
        {
            // Runs a fresh memory check on every access, uses only its last entry and scales it by
            // 1/100 like CpuUsage; Last() throws if the check returns no entries.
            get { return m_memoryCompute.MemoryCheck().Last().Usage / 100d; }
        }

        #endregion Properties

        #region Construction and Destruction

        public ResourceInfoCollector()
        {
            CpuWatcher.Instance.CpuUsageCheck += OnCpuUsageCheck;
            m_memoryCompute = new MemoryCompute();

            // The network handler is attached only when the watcher reports information available;
            // otherwise NetworkSent and NetworkReceived stay 0.
            if (NetworkWatcher.Instance.IsNetworkInformationAvailable)
            {
                NetworkWatcher.Instance.NetworkUsageCheck += OnNetworkUsageCheck;
            }

            CpuWatcher.Instance.StartUsing();
        }

        public void Dispose()
        {
            CpuWatcher.Instance.CpuUsageCheck -= OnCpuUsageCheck;
            m_memoryCompute.Dispose();

            if (NetworkWatcher.Instance.IsNetworkInformationAvailable)
            {
                NetworkWatcher.Instance.NetworkUsageCheck -= OnNetworkUsageCheck;
            }

            // Paired with the StartUsing call in the constructor.
            CpuWatcher.Instance.StopUsing();
        }

        #endregion Construction and Destruction

        #region Event Handlers

        private void OnNetworkUsageCheck(object sender, NetworkWatcherEventArgs e)
        {
            NetworkReceived = e.Received;
            NetworkSent = e.Sent;
        }

        private void OnCpuUsageCheck(object sender, CpuUsageEventArgs e)
        {
            // A reported usage of 45 is stored as 0.45.
            CpuUsage = e.Usage / 100d;
        }

        #endregion Event Handlers
    }
}
