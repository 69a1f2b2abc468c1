/*
 * Describes one Nvidia GPU as a data contract: its CudaDevice, D3D adapter ids, driver string and
 * an NvidiaDeviceDescription holding capability, name, performance index and memory.
 * ComputeCapability joins the major and minor numbers into a decimal such as 3.5, which
 * GpuUsageEvaluator maps to a family. IsDriverOutdated checks the driver's first three characters
 * against MinimumNividaDriverMajorVersion. Equality and hashing rest on CudaDevice alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common.Hardware
{
    /// <summary>
    /// Description of a nVidia GPU.
    /// </summary>
    [DataContract]
    public class NvidiaDeviceInfo : IEquatable<NvidiaDeviceInfo>
    {
        public const int MinimumNividaDriverMajorVersion = 376;
        [DataMember]
        public readonly CudaDevice CudaDevice;

        [DataMember]
        public readonly NvidiaDeviceDescription Description;

        [DataMember]
        public readonly List<int> D3DAdapterIds;

        /// <summary>
        /// Gets the driver version.
        /// </summary>
        [DataMember]
        public readonly string Driver;

        /// <summary>
        /// Each argument goes through Guard.ArgumentNotNull before any field is set.
        /// </summary>
        public NvidiaDeviceInfo(CudaDevice cudaDevice, IEnumerable<int> d3dAdapterIds, string driver, NvidiaDeviceDescription desc)
        {
            Guard.ArgumentNotNull(cudaDevice, "cudaDevice");
            Guard.ArgumentNotNull(d3dAdapterIds, "d3dAdapterIds");
            Guard.ArgumentNotNull(driver, "driver");
            Guard.ArgumentNotNull(desc, "desc");
            CudaDevice = cudaDevice;
            // The ids are copied into a new list, so later changes to the caller's sequence don't
            // reach this instance.
            D3DAdapterIds = new List<int>(d3dAdapterIds);
            Driver = driver;
            Description = desc;
        }

        // For serialization
        private NvidiaDeviceInfo()
        {
        }

        /// <summary>
        /// Gets a value indicating whether driver is outdated.
        /// </summary>
        public bool IsDriverOutdated => CheckIfIsOutdated(Driver);

        /// <summary>
        /// Gets the compute capability.
        /// </summary>
        public decimal ComputeCapability => decimal.Parse(Description.CudaCapabilityMajor + "." + Description.CudaCapabilityMinor, CultureInfo.InvariantCulture);

        public override bool Equals(object obj)
        {
            return Equals(obj as NvidiaDeviceInfo);
        }

        public bool Equals(NvidiaDeviceInfo other)
        {
            // Two instances with the same CudaDevice are equal even when their driver, description
            // or adapter ids differ, and GetHashCode follows the same rule.
            return other != null && other.CudaDevice == CudaDevice;
        }

        public override int GetHashCode()
        {
            return CudaDevice.GetHashCode();
        }

        /// <summary>
        /// Only the first three characters are read. "375.26" gives 375, which is below 376, so it
        /// counts as outdated. A string shorter than three characters, or one whose first three
        /// characters aren't an integer such as "R39", counts as not outdated.
        /// </summary>
        private static bool CheckIfIsOutdated(string driver)
        {
            if (driver.Length < 3)
            {
                return false;
            }

            if (int.TryParse(driver.Substring(0, 3), out int nMajor))
            {
                return nMajor < MinimumNividaDriverMajorVersion;
            }

            return false;
        }
    }

    [DataContract]
    public class NvidiaDeviceDescription
    {
        [DataMember]
        public readonly int CudaCapabilityMajor;
        [DataMember]
        public readonly int CudaCapabilityMinor;
        [DataMember]
        public readonly string GpuName;
        [DataMember]
        public readonly long PerformanceIndex;
        [DataMember]
        public readonly long TotalMemory;

        /// <summary>
        /// The minor capability comes before the major one in the parameter order.
        /// </summary>
        public NvidiaDeviceDescription(long totalMemory, long perfIndex, string gpuName, int cudaCapMin, int CudaCapMaj)
        {
            TotalMemory = totalMemory;
            PerformanceIndex = perfIndex;
            GpuName = gpuName;
            CudaCapabilityMinor = cudaCapMin;
            CudaCapabilityMajor = CudaCapMaj;
        }
    }
}
