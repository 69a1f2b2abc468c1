/*
 * Checks how GPU load is estimated from benchmark data points keyed by kind and GPU name. The
 * evaluator turns a requested resolution and frame rate into a usage figure and adds a message
 * when it has to fall back to defaults. Its parameterless constructor reads those points from a
 * file at a fixed path. The device descriptions, the driver-age check, CUDA device identity and
 * the value equality of the benchmark records are covered as well.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Lantedor.Media.Common.Hardware;
using Xunit;

namespace Lantedor.Media.Common.Tests
{
    public class GpuUsageTests
    {
        private const string Gpu = "GeForce GTX 1080";

        private static NvidiaDeviceInfo Device(int major, int minor, string driver = "385.41")
        {
            // NvidiaDeviceDescription takes the minor version before the major one, so Device(6,
            // 1) describes compute capability 6.1.
            return new NvidiaDeviceInfo(CudaDevice.First, new[] { 0 }, driver, new NvidiaDeviceDescription(8L << 30, 100, Gpu, minor, major));
        }

        private static BenchmarkDataPoint Point(PerformanceInfoKind kind, string gpu = Gpu)
        {
            // Every point carries the same 2.0e9 figure, so points differ only in their kind and
            // GPU name.
            return new BenchmarkDataPoint(kind, new GpuPerformanceInfo(gpu, EncodingType.H264, 2.0e9, -1));
        }

        [Fact]
        public void EstimatesUsageFromTheBenchmarkCurves()
        {
            var evaluator = new GpuUsageEvaluator(new[]
            {
                Point(PerformanceInfoKind.NvidiaRenderFramerate, "Other GPU"),
                Point(PerformanceInfoKind.NvidiaRenderFramerate),
                Point(PerformanceInfoKind.NvidiaDecodeFramerate),
                Point(PerformanceInfoKind.QuickSyncDecodeFramerate, "Intel")
            });

            var gpu = evaluator.EstimateGpuUsageForNvidia(Device(6, 1), 1920, 1080, 30);
            // Worked example: 1920 × 1080 × 30 = 62,208,000, and 62,208,000 / 2.0e9 × 100 =
            // 3.1104, the figure asserted here; the empty message goes with an estimate made from
            // data.
            Assert.Equal(3.1104, gpu.Value, 4);
            Assert.Equal("", gpu.Message);
            Assert.Equal(3.1104, evaluator.EstimateVideoEngineUsageForNvidia(Device(6, 1), 1920, 1080, 30).Value, 4);
            // Halving the frame rate to 15 halves the figure to 1.5552; the QuickSync point names
            // a different GPU from the Nvidia device and is still used.
            Assert.Equal(1.5552, evaluator.EstimateGpuUsageForQuickSync(1920, 1080, 15).Value, 4);
        }

        [Fact]
        public void FallsBackToDefaultsWithoutData()
        {
            var evaluator = new GpuUsageEvaluator(new BenchmarkDataPoint[0]);

            var gpu = evaluator.EstimateGpuUsageForNvidia(Device(6, 1), 1920, 1080, 30);
            // With no data, the estimate falls back to a default between 0.9 and 1.0, and the
            // message names the GPU that had no data.
            Assert.InRange(gpu.Value, 0.9, 1.0);
            Assert.StartsWith("No performance data for " + Gpu, gpu.Message);
            Assert.Equal(GpuUsageEvaluator.DefaultVpUsageValueOnQuickSync, evaluator.EstimateGpuUsageForQuickSync(1920, 1080, 30).Value);
        }

        [Theory]
        [InlineData(6, 1, 5.625)]
        [InlineData(5, 2, 5.625)]
        [InlineData(5, 0, 7.103)]
        [InlineData(3, 5, 19.864)]
        [InlineData(2, 1, 37.249)]
        public void DefaultVideoEngineUsageFollowsTheFamily(int major, int minor, double usage)
        {
            var evaluator = new GpuUsageEvaluator(new BenchmarkDataPoint[0]);
            Assert.Equal(usage, evaluator.EstimateVideoEngineUsageForNvidia(Device(major, minor), 1920, 1080, 30).Value, 3);
        }

        [Fact]
        public void RefusesUnknownComputeCapabilities()
        {
            var evaluator = new GpuUsageEvaluator(new BenchmarkDataPoint[0]);
            // Capability 4.0 is refused as an invalid argument, while 1.3 is rejected as
            // unsupported, so the two cases raise different exception types.
            Assert.Throws<ArgumentException>(() => evaluator.EstimateVideoEngineUsageForNvidia(Device(4, 0), 640, 480, 30));
            Assert.Throws<NotSupportedException>(() => evaluator.EstimateVideoEngineUsageForNvidia(Device(1, 3), 640, 480, 30));
        }

        [Fact]
        public void ReadsTheMachinesBenchmarkFile()
        {
            // Writes to the real default path that the parameterless evaluator reads, so the file,
            // and any folder the test had to create, are removed afterwards.
            var path = GpuUsageEvaluator.BenchmarkDataPointsPath;
            bool createdFolder = !Directory.Exists(Path.GetDirectoryName(path));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            try
            {
                var data = new BenchmarkData(new[] { Point(PerformanceInfoKind.QuickSyncDecodeFramerate) },
                    new HardwareConfiguration(new NvidiaConfiguration("385.41", new[] { Gpu }), true, true));
                using (var file = File.Create(path))
                {
                    new XmlSerializer(typeof(BenchmarkData)).Serialize(file, data);
                }

                // The default constructor reads the file just written and gives the same 3.1104 as
                // the in-memory points.
                Assert.Equal(3.1104, new GpuUsageEvaluator().EstimateGpuUsageForQuickSync(1920, 1080, 30).Value, 4);

                File.WriteAllText(path, "not a benchmark");
                // Content that is not a serialized BenchmarkData makes the evaluator fall back to
                // the default instead of throwing.
                Assert.Equal(GpuUsageEvaluator.DefaultVpUsageValueOnQuickSync, new GpuUsageEvaluator().EstimateGpuUsageForQuickSync(1920, 1080, 30).Value);
            }
            finally
            {
                File.Delete(path);
                // Only a folder this test created is deleted; a folder that already existed is
                // left in place.
                if (createdFolder)
                {
                    Directory.Delete(Path.GetDirectoryName(path));
                }
            }
        }
    }

    public class HardwareDescriptionTests
    {
        [Theory]
        [InlineData("375.95", true)]
        [InlineData("385.41", false)]
        [InlineData("37", false)]
        [InlineData("r41.2", false)]
        public void OldDriversAreOutdated(string driver, bool outdated)
        {
            var device = new NvidiaDeviceInfo(CudaDevice.First, new int[0], driver, new NvidiaDeviceDescription(0, 0, "GPU", 1, 6));
            Assert.Equal(outdated, device.IsDriverOutdated);
        }

        [Fact]
        public void DevicesAreIdentifiedByTheirCudaDevice()
        {
            var description = new NvidiaDeviceDescription(0, 0, "GPU", 5, 7);
            var device = new NvidiaDeviceInfo(CudaDevice.FromIdentifier(1), new[] { 2 }, "400.00", description);

            // The description's arguments 5 and 7 come out as capability 7.5, which confirms the
            // minor-then-major order.
            Assert.Equal(7.5m, device.ComputeCapability);
            // Equality depends only on the CUDA device: different indices, driver and description
            // still compare equal, while the same description on another device does not.
            Assert.Equal(device, new NvidiaDeviceInfo(CudaDevice.FromIdentifier(1), new int[0], "300.00", new NvidiaDeviceDescription(0, 0, "Other", 0, 3)));
            Assert.NotEqual(device, new NvidiaDeviceInfo(CudaDevice.First, new[] { 2 }, "400.00", description));
            // Identifier -1 maps to CudaDevice.None, which prints as "No Device".
            Assert.True(CudaDevice.FromIdentifier(-1) == CudaDevice.None);
            Assert.Equal("No Device", CudaDevice.FromIdentifier(-1).ToString());
            Assert.Equal("Device #1", CudaDevice.FromIdentifier(1).ToString());
            Assert.Throws<ArgumentNullException>(() => new NvidiaDeviceInfo(null, new int[0], "400.00", description));
        }

        [Fact]
        public void BenchmarkDataComparesCardsAndValues()
        {
            Assert.Equal(new BenchmarkResultInfo(new Dictionary<string, int> { ["GTX"] = 100 }), new BenchmarkResultInfo(new Dictionary<string, int> { ["GTX"] = 100 }));
            Assert.NotEqual(new BenchmarkResultInfo(new Dictionary<string, int> { ["GTX"] = 100 }), new BenchmarkResultInfo(new Dictionary<string, int> { ["GTX"] = 5 }));
            Assert.NotEqual(new BenchmarkResultInfo(new Dictionary<string, int> { ["GTX"] = 100 }), new BenchmarkResultInfo(new Dictionary<string, int> { ["RTX"] = 100 }));
            // Equal results collapse into one entry of a HashSet, so GetHashCode agrees with
            // Equals.
            Assert.Single(new HashSet<BenchmarkResultInfo> { new BenchmarkResultInfo(new Dictionary<string, int> { ["GTX"] = 100 }), new BenchmarkResultInfo(new Dictionary<string, int> { ["GTX"] = 100 }) });

            var info = new GpuPerformanceInfo("GTX", EncodingType.H264, 1, 2);
            Assert.Equal(new BenchmarkDataPoint(PerformanceInfoKind.NvidiaDecodeFramerate, info),
                new BenchmarkDataPoint(PerformanceInfoKind.NvidiaDecodeFramerate, new GpuPerformanceInfo("GTX", EncodingType.H264, 1, 2)));
            Assert.NotEqual(info, new GpuPerformanceInfo("GTX", EncodingType.Hevc, 1, 2));
            Assert.Equal(new HardwareConfiguration(new NvidiaConfiguration("1", new[] { "a", "b" }), true, false),
                new HardwareConfiguration(new NvidiaConfiguration("1", new[] { "a", "b" }), true, false));
            // Card lists compare in order, so the same names in a different order are unequal.
            Assert.NotEqual(new NvidiaConfiguration("1", new[] { "a", "b" }), new NvidiaConfiguration("1", new[] { "b", "a" }));
            Assert.Single(new HashSet<NvidiaConfiguration> { new NvidiaConfiguration("1", new[] { "a", "b" }), new NvidiaConfiguration("1", new[] { "a", "b" }) });

            BenchmarkData Data(PerformanceInfoKind kind) => new BenchmarkData(new[] { new BenchmarkDataPoint(kind, new GpuPerformanceInfo("GTX", EncodingType.H264, 1, 2)) },
                new HardwareConfiguration(new NvidiaConfiguration("1", new[] { "a" }), true, false));
            Assert.Single(new HashSet<BenchmarkData> { Data(PerformanceInfoKind.NvidiaDecodeFramerate), Data(PerformanceInfoKind.NvidiaDecodeFramerate) });
            // Data sets that differ only in a point's kind compare unequal.
            Assert.NotEqual(Data(PerformanceInfoKind.NvidiaDecodeFramerate), Data(PerformanceInfoKind.NvidiaRenderFramerate));
        }
    }
}
