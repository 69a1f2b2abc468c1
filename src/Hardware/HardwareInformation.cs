using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common.Hardware
{
    /// <summary>
    /// Supported hardware for hardware acceleration.
    /// </summary>
    [DataContract]
    public class HardwareInformation
    {
        /// <summary>
        /// Gets the hardware name.
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// Gets the monitors name connected to the harware.
        /// </summary>
        [DataMember]
        public List<string> MonitorsName { get; set; }

        /// <summary>
        /// Gets the type of the hardware.
        /// </summary>
        [DataMember]
        public HardwareType Hardware { get; private set; }

        /// <summary>
        /// Gets or sets the base64 encoded image of the hardware.
        /// </summary>
        [DataMember]
        public string Image { get; set; }

        /// <summary>
        /// Gets a value indicating whether hardware acceleration is supported on this hardware.
        /// </summary>
        [DataMember]
        public bool IsHardwareAccelerationSupported { get; private set; }

        /// <summary>
        /// Driver version string as reported for this hardware; no format is enforced here.
        /// </summary>
        [DataMember]
        public string DriverVersion { get; private set; }

        /// <summary>
        /// Gets the ID of the hardware.
        /// </summary>
        [DataMember]
        public CudaDevice DeviceId { get; private set; }

        /// <summary>
        /// monitorsName is kept by reference, not copied. Private setters still receive values
        /// during DataContract deserialization.
        /// </summary>
        public HardwareInformation(string name, List<string> monitorsName, HardwareType hardwareType, bool isHardwareAccelerationSupported,
            string driverVersion, CudaDevice deviceId)
        {
            Name = name;
            MonitorsName = monitorsName;
            Hardware = hardwareType;
            IsHardwareAccelerationSupported = isHardwareAccelerationSupported;
            DriverVersion = driverVersion;
            DeviceId = deviceId;
        }
    }
}
