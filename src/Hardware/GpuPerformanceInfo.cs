/*
 * Holds one benchmark result for a GPU name and codec: two coefficients that
 * GpuUsageEvaluator.EstimateUsage puts into A times the pixel count raised to B. Equals compares
 * all four members, and GetHashCode combines the same four with the multiply-by-397-and-XOR
 * pattern, so equal instances hash alike.
 */
using System;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common.Hardware
{
    [DataContract]
    public class GpuPerformanceInfo : IEquatable<GpuPerformanceInfo>
    {
        [DataMember]
        public string GpuString { get; set; }

        [DataMember]
        public EncodingType Codec { get; set; }

        [DataMember]
        public double CoefficientA { get; set; }

        [DataMember]
        public double CoefficientB { get; set; }

        public GpuPerformanceInfo(string gpuString, EncodingType codec, double coefficientA,
            double coefficientB)
        {
            GpuString = gpuString;
            Codec = codec;
            CoefficientA = coefficientA;
            CoefficientB = coefficientB;
        }

        // For serialization
        private GpuPerformanceInfo()
        {
        }

        public bool Equals(GpuPerformanceInfo other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // string.Equals is ordinal and case-sensitive and treats two nulls as equal.
            // double.Equals, unlike ==, treats NaN as equal to NaN, which keeps Equals in line
            // with the hash.
            return string.Equals(GpuString, other.GpuString) &&
                   Codec == other.Codec &&
                   CoefficientA.Equals(other.CoefficientA) &&
                   CoefficientB.Equals(other.CoefficientB);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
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

            return Equals((GpuPerformanceInfo)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null GpuString contributes 0, and unchecked lets the multiplications wrap
                // instead of throwing.
                var hashCode = GpuString != null ? GpuString.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (int)Codec;
                hashCode = (hashCode * 397) ^ CoefficientA.GetHashCode();
                hashCode = (hashCode * 397) ^ CoefficientB.GetHashCode();
                return hashCode;
            }
        }
    }
}
