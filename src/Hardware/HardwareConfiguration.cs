/*
 * Records which hardware decoders a machine has: QuickSync and Nvidia availability flags plus the
 * Nvidia driver and GPU list. Two instances are equal when the Nvidia configuration and both flags
 * match, and GetHashCode mixes the same three members so equal instances hash alike.
 */
using System;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common.Hardware
{
    [DataContract]
    public class HardwareConfiguration : IEquatable<HardwareConfiguration>
    {
        [DataMember]
        public bool IsQuickSyncAvailable { get; set; }

        [DataMember]
        public bool IsNvidiaAvailable { get; set; }

        [DataMember]
        public NvidiaConfiguration NvidiaConfiguration { get; set; }

        public HardwareConfiguration(NvidiaConfiguration nvidiaConfiguration, bool isNvidiaAvailable, bool isQuickSyncAvailable)
        {
            NvidiaConfiguration = nvidiaConfiguration;
            IsNvidiaAvailable = isNvidiaAvailable;
            IsQuickSyncAvailable = isQuickSyncAvailable;
        }

        // For serialization
        private HardwareConfiguration()
        {
        }

        public bool Equals(HardwareConfiguration other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The static object.Equals treats two null configurations as equal and otherwise calls
            // NvidiaConfiguration.Equals.
            return Equals(NvidiaConfiguration, other.NvidiaConfiguration) &&
                   IsNvidiaAvailable.Equals(other.IsNvidiaAvailable) &&
                   IsQuickSyncAvailable.Equals(other.IsQuickSyncAvailable);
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

            return Equals((HardwareConfiguration)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each step multiplies by 397 and XORs in the next member, inside unchecked so
                // overflow wraps instead of throwing; a null configuration contributes 0.
                var hashCode = (NvidiaConfiguration != null ? NvidiaConfiguration.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ IsNvidiaAvailable.GetHashCode();
                hashCode = (hashCode * 397) ^ IsQuickSyncAvailable.GetHashCode();
                return hashCode;
            }
        }
    }
}
