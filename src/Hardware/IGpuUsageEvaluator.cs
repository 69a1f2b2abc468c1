namespace Lantedor.Media.Common.Hardware
{
    /// <summary>
    /// Estimates the share of a device that one stream would take, from benchmark curves or
    /// defaults; it does not measure current load.
    /// </summary>
    public interface IGpuUsageEvaluator
    {
        /// <summary>
        /// Whole-GPU usage percentage for one Nvidia stream.
        /// </summary>
        GpuUsageEstimation EstimateGpuUsageForNvidia(NvidiaDeviceInfo deviceInfo, int width, int height, double framesPerSecond);

        /// <summary>
        /// Gets the estimated Video engine usage by 1 stream on an Nvidia device.
        /// </summary>
        /// <param name="deviceInfo">The Nvidia device information</param>
        /// <param name="width">The video width</param>
        /// <param name="height">The video height</param>
        /// <param name="framesPerSecond">Frames per second</param>
        /// <returns>Estimation of video engine usage by 1 stream, independent from actual usage and tied to 100% capacity of the device.
        /// Considering 100% capacity corresponds to 100% usage, a 30% Vp usage means we dedicate 30% of the Vp capacity.
        /// </returns>
        GpuUsageEstimation EstimateVideoEngineUsageForNvidia(NvidiaDeviceInfo deviceInfo, int width, int height, double framesPerSecond);

        /// <summary>
        /// Takes no device argument; one QuickSync curve serves every device.
        /// </summary>
        GpuUsageEstimation EstimateGpuUsageForQuickSync(int width, int height, double framesPerSecond);
    }
}
