/*
 * Estimates the share of GPU or video engine capacity that one stream of a given width, height and
 * frame rate will use, from benchmark data points loaded from an XML file or passed in. Each
 * public method takes the first data point of its kind (for Nvidia, also matching the device's GPU
 * name) and runs it through EstimateUsage. When none matches, it falls back to built-in
 * coefficients, a per-family linear formula or a fixed value, and says so in the message. The
 * array is set once at construction and only read afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

using Lantedor.Patterns;
using Lantedor.Synergis.Common.Config;

namespace Lantedor.Media.Common.Hardware
{
    /// <summary>
    /// Evaluator of the GPU usage by 1 video stream.
    /// </summary>
    public class GpuUsageEvaluator : IGpuUsageEvaluator
    {
        public static readonly string BenchmarkDataPointsPath = Path.Combine(Define.Product.MachineApplicationData, "GpuPerformanceInfo.xml");
        /// <summary>
        /// Returned as is, with no scaling by resolution or frame rate, when no QuickSync data
        /// point exists.
        /// </summary>
        public static readonly double DefaultVpUsageValueOnQuickSync = 5.0;
        private readonly BenchmarkDataPoint[] m_gpuPerformanceInfos;

        /// <summary>
        /// Initializes a new instance of the <see cref="GpuUsageEvaluator"/> class.
        /// </summary>
        /// <param name="gpuPerformanceInfos">The gpu performance data.</param>
        public GpuUsageEvaluator(BenchmarkDataPoint[] gpuPerformanceInfos)
        {
            m_gpuPerformanceInfos = gpuPerformanceInfos;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GpuUsageEvaluator"/> class.
        /// </summary>
        public GpuUsageEvaluator()
            : this(GetBenchmarkDataPoints())
        {
        }

        /// <summary>
        /// Families that have their own formula in GetEstimatedVpUsage; Unknown has none.
        /// </summary>
        private enum NvidiaFamily
        {
            Unknown,
            MaxwellGen1,
            MaxwellGen2,
            Kepler,
            Fermi
        }

        public GpuUsageEstimation EstimateGpuUsageForNvidia(NvidiaDeviceInfo deviceInfo, int width, int height, double framesPerSecond)
        {
            // If several points share the kind and name, the first one wins. The name must match
            // exactly and case-sensitively, and the point's Codec is not consulted.
            var gpuPerformanceInfo = m_gpuPerformanceInfos.FirstOrDefault(g =>
                g.Kind == PerformanceInfoKind.NvidiaRenderFramerate && g.Data.GpuString == deviceInfo.Description.GpuName);

            if (gpuPerformanceInfo == null)
            {
                // The fallback runs built-in coefficients through the same EstimateUsage formula;
                // for 1920x1080 at 30 fps this gives about 0.93%.
                var defaultBenchmark = new BenchmarkDataPoint(PerformanceInfoKind.NvidiaRenderFramerate, new GpuPerformanceInfo("Default",
                    EncodingType.H264, 3226.79487, -3.519798e-4));
                var defaultGpuUsage = EstimateUsage(width, height, framesPerSecond, defaultBenchmark);
                return new GpuUsageEstimation(defaultGpuUsage,
                    $"No performance data for {deviceInfo.Description.GpuName}, evaluating Gpu Usage to default {defaultGpuUsage}%");
            }

            var gpuUsage = EstimateUsage(width, height, framesPerSecond, gpuPerformanceInfo);
            // An empty message marks an estimate based on measured data, as opposed to a fallback.
            return new GpuUsageEstimation(gpuUsage, "");
        }

        /// <summary>
        /// Gets the estimated Video engine usage by 1 stream on an Nvidia device.
        /// </summary>
        /// <param name="deviceInfo">The Nvidia device information</param>
        /// <param name="width">The video width</param>
        /// <param name="height">The video height</param>
        /// <param name="framesPerSecond">Frames per second</param>
        /// <returns>
        /// Estimation of video engine usage by 1 stream, independent from actual usage and tied to 100% capacity of the device.
        /// Considering 100% capacity corresponds to 100% usage, a 30% Vp usage means we dedicate 30% of the Vp capacity.
        /// </returns>
        public GpuUsageEstimation EstimateVideoEngineUsageForNvidia(NvidiaDeviceInfo deviceInfo, int width, int height, double framesPerSecond)
        {
            // Matched like the render lookup, but on the decode-framerate kind.
            var gpuPerformanceInfo = m_gpuPerformanceInfos.FirstOrDefault(g =>
                g.Kind == PerformanceInfoKind.NvidiaDecodeFramerate && g.Data.GpuString == deviceInfo.Description.GpuName);

            if (gpuPerformanceInfo == null)
            {
                // Without data, the family comes from the compute capability. A capability that
                // fails validation throws ArgumentException, and one that maps to Unknown throws
                // NotSupportedException, instead of a default being returned.
                var defaultVpUsage = GetEstimatedVpUsage(GetNvidiaFamilyFromComputeCapability(deviceInfo.ComputeCapability), width, height,
                    framesPerSecond);
                return new GpuUsageEstimation(defaultVpUsage,
                    $"No performance data for {deviceInfo.Description.GpuName}, evaluating Vp Usage per stream to default {defaultVpUsage}%");
            }

            var usage = EstimateUsage(width, height, framesPerSecond, gpuPerformanceInfo);
            return new GpuUsageEstimation(usage, "");
        }

        public GpuUsageEstimation EstimateGpuUsageForQuickSync(int width, int height, double framesPerSecond)
        {
            // Any QuickSync decode point is taken, whatever its GpuString, since no device is
            // passed in.
            var gpuPerformanceInfo = m_gpuPerformanceInfos.FirstOrDefault(g =>
                g.Kind == PerformanceInfoKind.QuickSyncDecodeFramerate);

            if (gpuPerformanceInfo == null)
            {
                return new GpuUsageEstimation(DefaultVpUsageValueOnQuickSync,
                    $"No performance data for QuickSync, evaluating Gpu Usage per stream to default {DefaultVpUsageValueOnQuickSync}%");
            }

            var gpuUsage = EstimateUsage(width, height, framesPerSecond, gpuPerformanceInfo);
            return new GpuUsageEstimation(gpuUsage, "");
        }

        /// <summary>
        /// Computes A times (width*height) raised to B, then returns the frame rate as a percentage
        /// of that value. For example, with A=3000 and B=0, 25 fps gives 25*100/3000, about 0.83%.
        /// </summary>
        private static Double EstimateUsage(int width, int height, double framesPerSecond, BenchmarkDataPoint dataPoint)
        {
            var pixelPerSecondMax = dataPoint.Data.CoefficientA * Math.Pow(width * height, dataPoint.Data.CoefficientB);
            var usage = framesPerSecond * 100 / pixelPerSecondMax;
            return usage;
        }

        /// <summary>
        /// A missing file, an unreadable or unrecognized document, or any exception during reading
        /// all lead to an empty array, after which every estimate uses its fallback.
        /// </summary>
        private static BenchmarkDataPoint[] GetBenchmarkDataPoints()
        {
            try
            {
                if (File.Exists(BenchmarkDataPointsPath))
                {
                    using (var sr = XmlReader.Create(BenchmarkDataPointsPath))
                    {
                        var serializer = new XmlSerializer(typeof(BenchmarkData));
                        // When the reader isn't positioned on an element the serializer accepts as
                        // a BenchmarkData root, this falls through to the empty result.
                        if (serializer.CanDeserialize(sr))
                        {
                            // Only DataPoints is kept; the stored HardwareConfiguration is
                            // dropped.
                            return ((BenchmarkData)serializer.Deserialize(sr)).DataPoints;
                        }
                    }
                }
            }
            catch
            {
                /* do nothing */
            }

            return new BenchmarkDataPoint[0];
        }

        /// <summary>
        /// Linear in pixel rate (width*height*framerate), with a slope and offset for each family.
        /// For example, Kepler at 1920x1080 and 30 fps gives 62,208,000 * 2.90709e-07 + 1.78, about
        /// 19.86%. Casting width to double first keeps the product out of int arithmetic.
        /// </summary>
        private static double GetEstimatedVpUsage(NvidiaFamily family, int width, int height, double framerate)
        {
            switch (family)
            {
                case NvidiaFamily.MaxwellGen1:
                    return (double)width * height * framerate * 9.74663e-08 + 1.04;
                case NvidiaFamily.MaxwellGen2:
                    return (double)width * height * framerate * 9.04225e-08;
                case NvidiaFamily.Kepler:
                    return (double)width * height * framerate * 2.90709e-07 + 1.78;
                case NvidiaFamily.Fermi:
                    return (double)width * height * framerate * 5.43158e-07 + 3.46;
            }

            throw new NotSupportedException("Unknown NVIDIA family: " + family);
        }

        // This is not a robust way but it will work as long as Nvidia does not release a new family not supported yet
        private static NvidiaFamily GetNvidiaFamilyFromComputeCapability(decimal computeCapability)
        {
            // The values are listed from high to low, so the maximum is 5.2.
            var knownComputeCapabilities = new[] { 5.2m, 5m, 3.5m, 3.0m, 2.1m, 2.0m, 1.3m, 1.2m, 1.1m, 1.0m };
            // At or below 5.2, only listed values get past this check, so 4.0 throws here. Any
            // value above 5.2, such as 6.1, passes.
            if (computeCapability <= knownComputeCapabilities.Max() && !EnumerableExtras.Contains(knownComputeCapabilities, computeCapability))
            {
                throw new ArgumentException("Invalid compute capability: " + computeCapability);
            }

            // Every capability of 5.2 or more is treated as MaxwellGen2.
            if (computeCapability >= 5.2m)
            {
                return NvidiaFamily.MaxwellGen2;
            }

            switch (computeCapability)
            {
                case 5.0m:
                    return NvidiaFamily.MaxwellGen1;

                case 3.5m:
                case 3.0m:
                    return NvidiaFamily.Kepler;

                case 2.1m:
                case 2.0m:
                    return NvidiaFamily.Fermi;

                // Reached for values such as 1.3, which GetEstimatedVpUsage then rejects.
                default:
                    return NvidiaFamily.Unknown;
            }
        }
    }
}
