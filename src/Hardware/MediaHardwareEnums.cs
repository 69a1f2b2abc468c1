using System.Runtime.Serialization;

namespace Lantedor.Media.Common.Hardware
{
    /// <summary>
    /// Capability names only; no numeric values are fixed.
    /// </summary>
    public enum GlobalCapability
    {
        /// <summary>
        /// Indicated wether or not Direct3D 9Ex is available.
        /// </summary>
        D3D9Ex,
        NvidiaDecoding,
        QuickSyncDecoding
    }

    /// <summary>
    /// Explicit values keep None at 0, the value of an unset field.
    /// </summary>
    [DataContract]
    public enum HardwareType
    {
        None = 0,
        // ReSharper disable once InconsistentNaming // Can't rename due to backward compatibility
        Nvidia = 1,
        Quicksync = 2,
    }
}
