namespace Lantedor.Media.Common.Hardware
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Interface for hardware analyzer
    /// </summary>
    public interface IHardwareAnalyzer : IDisposable
    {
        /// <summary>
        /// Hardware capabilities supported by the system
        /// </summary>
        IReadOnlyDictionary<GlobalCapability, AvailabilityInfo> Capabilities { get; }

        /// <summary>
        /// Gets the mapping of adapter index to adapter Name.
        /// </summary>
        /// <remarks>
        /// For FFmpeg, adapters are specified by their index, not their name.
        /// However, on the end-user front, we only know the adapter name of the selected adapter.
        /// So we need to know the mapping of index to Name.
        /// Note that while we can probably get this information from HardwareAnalyzer, we can't guarantee that the adapter
        /// index is the same as the one we get from FFmpeg. Therefore, we expose this information from the HardwareDecoder itself.
        /// </remarks>
        IReadOnlyDictionary<int, string> AdapterNamesMap { get; }

        /// <summary>
        /// All the available NVIDIA devices.
        /// </summary>
        /// <remarks>
        /// Remind that this analyzer is the source.
        /// In an extra process, the information is gathered to populate this analyzer
        /// and therefore allow the access of the NVIDIA devices.
        /// Use this analyzer as the source, rather than calling directly the NVIDIA library.
        /// </remarks>
        IReadOnlyList<NvidiaDeviceInfo> NvidiaDevices { get; }

        /// <summary>
        /// Gets the Hardware usages of the device.
        /// </summary>
        /// <param name="cudaDevice">The cuda device.</param>
        /// <returns>Device usages as <see cref="HardwareSpecificInformation"/>.</returns>
        HardwareSpecificInformation GetDeviceUsages(CudaDevice cudaDevice);

        /// <summary>
        /// Gets the device usages of all the CUDA devices.
        /// </summary>
        /// <returns>The device usages as <see cref="IReadOnlyDictionary{TKey, TValue}"/>.
        /// Where the key is the GPU device and the value is <see cref="HardwareSpecificInformation"/>.</returns>
        IReadOnlyDictionary<CudaDevice, HardwareSpecificInformation> GetAllDeviceUsages();

        /// <summary>
        /// Gets the nvidia information associated to the device.
        /// </summary>
        /// <param name="adapterName">The name of the GPU device to find.</param>
        /// <returns>The NVIDIA device information.</returns>
        NvidiaDeviceInfo GetNvidiaDeviceInfo(string adapterName);
    }
}
