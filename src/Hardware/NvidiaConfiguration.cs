/*
 * Holds an Nvidia driver string and an ordered array of GPU names, with value equality. Both the
 * GPU array, element by element in order, and the driver string must match.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common.Hardware
{
    [DataContract]
    public class NvidiaConfiguration : IEquatable<NvidiaConfiguration>
    {
        [DataMember]
        public string Driver { get; set; }

        [DataMember]
        public string[] Gpus { get; set; }

        public NvidiaConfiguration(string driver, string[] gpus)
        {
            Driver = driver;
            Gpus = gpus;
        }

        // For serialization
        private NvidiaConfiguration()
        {
        }

        public bool Equals(NvidiaConfiguration other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Order matters, so {"A","B"} and {"B","A"} are not equal. The driver strings compare
            // ordinally and case-sensitively, and two null drivers count as equal.
            return Gpus.SequenceEqual(other.Gpus) && string.Equals(Driver, other.Driver);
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

            return Equals((NvidiaConfiguration)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes the GPU names in order, as Equals compares them.
                return ((Gpus != null ? Gpus.Aggregate(0, (hash, gpu) => (hash * 397) ^ (gpu != null ? gpu.GetHashCode() : 0)) : 0) * 397) ^ (Driver != null ? Driver.GetHashCode() : 0);
            }
        }
    }
}
