// Plain stand-ins for the product's dump manager and service host, a host program that is not
// rebuilt here: no dump is captured (as with dumps disabled) and no service host is set; the
// service domain is this process's own, named by the process id.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;

namespace Lantedor.Diagnostics.Dump
{
    public sealed class DumpCreationResult
    {
        public bool DumpCaptured { get; }
        public string OutputFileOrFolder { get; }
    }

    public sealed class MemoryDumpManager
    {
        public static MemoryDumpManager DefaultManager { get; } = new MemoryDumpManager();

        public DumpCreationResult CreateDump(Process process, Exception exception)
        {
            return new DumpCreationResult();
        }

        public DumpCreationResult CreateDump(bool isTimeout)
        {
            return new DumpCreationResult();
        }

        public DumpCreationResult CreateDump(Exception exception)
        {
            return new DumpCreationResult();
        }
    }
}

namespace Lantedor.ServiceModel.Publishing.Core
{
    public static class GlobalServiceHost
    {
        public static bool IsServiceHostSet => false;

        public static ServiceDomain ServiceDomain { get; } =
            new ServiceDomain(Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture));

        public static ServiceHostProxy ServiceHostProxy { get; } = new ServiceHostProxy();
    }

    public sealed class ServiceDomain
    {
        public ServiceDomain(string serviceDomainId)
        {
            ServiceDomainId = serviceDomainId;
        }

        public string ServiceDomainId { get; }
    }

    public sealed class ServiceHostProxy
    {
        /// <summary>
        /// Completes at once: there is no domain to destroy.
        /// </summary>
        public IAsyncResult BeginDestroyServiceDomain(string serviceDomainId, AsyncCallback callback, object asyncState)
        {
            var completion = new TaskCompletionSource<bool>(asyncState);
            completion.SetResult(true);
            callback?.Invoke(completion.Task);
            return completion.Task;
        }
    }
}
