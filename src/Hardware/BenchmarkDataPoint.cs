/*
 * Pairs a PerformanceInfoKind with the GpuPerformanceInfo measured for it, and GpuUsageEvaluator
 * picks points by that Kind and by the GPU name in Data. Two points are equal only when both
 * members match, with Data compared through its own value equality.
 */
using System;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common.Hardware
{
    [DataContract]
    public class BenchmarkDataPoint : IEquatable<BenchmarkDataPoint>
    {
        [DataMember]
        public PerformanceInfoKind Kind { get; set; }

        [DataMember]
        public GpuPerformanceInfo Data { get; set; }

        public BenchmarkDataPoint(PerformanceInfoKind kind, GpuPerformanceInfo data)
        {
            Kind = kind;
            Data = data;
        }

        // For serialization
        private BenchmarkDataPoint()
        {
        }

        public bool Equals(BenchmarkDataPoint other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The static object.Equals treats two null Data values as equal and otherwise calls
            // GpuPerformanceInfo.Equals.
            return Equals(Data, other.Data) &&
                   Kind == other.Kind;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((BenchmarkDataPoint)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Kind is folded in through its enum value, so points with equal Data but
                // different kinds usually hash apart.
                return ((Data != null ? Data.GetHashCode() : 0) * 397) ^ (int)Kind;
            }
        }
    }
}
