using System.Runtime.Serialization;

namespace Lantedor.Media.Common.Hardware
{
    /// <summary>
    /// Monitoring data for a specific hardware.
    /// </summary>
    [DataContract]
    public class HardwareSpecificInformation
    {
        /// <summary>
        /// Gets the Gpu Load.
        /// </summary>
        [DataMember]
        public int GpuLoad { get; private set; }

        /// <summary>
        /// Gets the video engine load.
        /// </summary>
        [DataMember]
        public int VideoEngineLoad { get; private set; }

        /// <summary>
        /// Gets the memory controller Load.
        /// </summary>
        [DataMember]
        public int MemoryControllerLoad { get; private set; }

        /// <summary>
        /// Gets the used memory in percentage.
        /// </summary>
        [DataMember]
        public int MemoryUsed { get; private set; }

        /// <summary>
        /// Gets the total memory in MB.
        /// </summary>
        [DataMember]
        public int MemoryTotal { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareSpecificInformation"/> class.
        /// </summary>
        /// <param name="gpuLoad">The Gpu Load.</param>
        /// <param name="videoEngineLoad">The Video Engine Load.</param>
        /// <param name="memoryControllerLoad">The Memory Controller Load.</param>
        /// <param name="memoryUsed">The used Memory.</param>
        /// <param name="memoryTotal">The total Memory.</param>
        public HardwareSpecificInformation(int gpuLoad, int videoEngineLoad, int memoryControllerLoad, int memoryUsed, int memoryTotal)
        {
            // MemoryUsed is a percentage and MemoryTotal is in MB. For example, 25 used of 4096
            // total means 1024 MB in use. The loads are stored unchanged, and their limits appear
            // as the LoadExceeded values of DecoderAllocationDecision.
            GpuLoad = gpuLoad;
            VideoEngineLoad = videoEngineLoad;
            MemoryControllerLoad = memoryControllerLoad;
            MemoryUsed = memoryUsed;
            MemoryTotal = memoryTotal;
        }
    }
}
