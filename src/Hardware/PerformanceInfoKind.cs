namespace Lantedor.Media.Common.Hardware
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents the kind of the performance information to be gathered.
    /// </summary>
    [DataContract]
    public enum PerformanceInfoKind
    {
        /// <summary>
        /// Quick Sync decode framerate (i.e. decoding framerate).
        /// </summary>
        QuickSyncDecodeFramerate,

        /// <summary>
        /// Nvidia decode framerate (i.e. decoding framerate).
        /// </summary>
        NvidiaDecodeFramerate,

        /// <summary>
        /// Nvidia render framerate (i.e. driver encoding and decoding).
        /// </summary>
        NvidiaRenderFramerate
    }
}
