/*
 * Bundles benchmark data points with the HardwareConfiguration they were measured on.
 * GpuUsageEvaluator reads one of these from XML and keeps only its points. Equality and hashing
 * cover both members, so two records match only when every point and the configuration match.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common.Hardware
{
    [DataContract]
    public class BenchmarkData : IEquatable<BenchmarkData>
    {
        [DataMember]
        public HardwareConfiguration Configuration { get; set; }

        [DataMember]
        public BenchmarkDataPoint[] DataPoints { get; set; }

        /// <summary>
        /// The array is stored by reference, so later changes to the caller's array show through
        /// DataPoints.
        /// </summary>
        public BenchmarkData(BenchmarkDataPoint[] dataPoints, HardwareConfiguration configuration)
        {
            DataPoints = dataPoints;
            Configuration = configuration;
        }

        // For serialization
        private BenchmarkData()
        {
        }

        public bool Equals(BenchmarkData other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The points are compared one by one, in order; two null arrays are equal.
            return (DataPoints == other.DataPoints || (DataPoints != null && other.DataPoints != null && DataPoints.SequenceEqual(other.DataPoints))) &&
                   Equals(Configuration, other.Configuration);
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

            // An exact runtime type match is required, so an instance of a derived class never
            // equals a BenchmarkData.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((BenchmarkData)obj);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiply-by-397 steps wrap on overflow instead of throwing.
            unchecked
            {
                // A null member hashes as 0; the points are hashed in order, as Equals compares them.
                return ((DataPoints != null ? DataPoints.Aggregate(0, (hash, point) => (hash * 397) ^ (point != null ? point.GetHashCode() : 0)) : 0) * 397) ^
                       (Configuration != null ? Configuration.GetHashCode() : 0);
            }
        }
    }
}
