namespace Lantedor.Media.Common.Hardware
{
    /// <summary>
    /// Result of the GPU usage evaluation.
    /// </summary>
    public class GpuUsageEstimation
    {
        /// <summary>
        /// The GPU usage value in % (if scaled for a Gpu)
        /// or in % of available Video Processor units (if scaled for a Gpu Video engine).
        /// </summary>
        public readonly double Value;

        /// <summary>
        /// An error message in case the evaluation fails and returns a conservative default value.
        /// </summary>
        public readonly string Message;

        /// <summary>
        /// GpuUsageEvaluator passes an empty message for benchmark-based values and a descriptive
        /// one for defaults.
        /// </summary>
        public GpuUsageEstimation(double value, string message)
        {
            Value = value;
            Message = message;
        }
    }
}
