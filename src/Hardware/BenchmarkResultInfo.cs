using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common.Hardware
{
    /// <summary>
    /// Result of a hardware encoder benchmark
    /// </summary>
    [DataContract]
    public class BenchmarkResultInfo : IEquatable<BenchmarkResultInfo>
    {
        /// <summary>
        /// The performance per card as the maximum achievable frame rate per card for 1080p scenario
        /// </summary>
        [DataMember]
        public Dictionary<string, int> MaxFrameRatesAt1080PPerCard { get; private set; }

        /// <summary>
        /// The dictionary is kept as given, so later changes by the caller affect this result.
        /// </summary>
        public BenchmarkResultInfo(Dictionary<string, int> maxFrameRatesAt1080PPerCard)
        {
            Guard.ArgumentNotNull(maxFrameRatesAt1080PPerCard, nameof(maxFrameRatesAt1080PPerCard));
            MaxFrameRatesAt1080PPerCard = maxFrameRatesAt1080PPerCard;
        }

        public bool Equals(BenchmarkResultInfo other)
        {
            if (other != null && other.MaxFrameRatesAt1080PPerCard.Count == MaxFrameRatesAt1080PPerCard.Count)
            {
                // Compares card names and frame rates pairwise in enumeration order.
                return other.MaxFrameRatesAt1080PPerCard.Zip(MaxFrameRatesAt1080PPerCard, Tuple.Create).All(value => value.Item1.Key == value.Item2.Key && value.Item1.Value == value.Item2.Value);
            }

            return false;
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || Equals(obj as BenchmarkResultInfo);
        }

        public override int GetHashCode()
        {
            // Combines card names and frame rates in enumeration order, as Equals compares them.
            return MaxFrameRatesAt1080PPerCard.Aggregate(0, (hash, pair) => unchecked((hash * 397) ^ pair.Key.GetHashCode() ^ pair.Value));
        }
    }

    /// <summary>
    /// Information about a Cuda device
    /// </summary>
    [DataContract]
    public class CudaDevice
    {
        [DataMember] private readonly int m_device;

        /// <summary>
        /// The identifier -1 means no device; FromIdentifier can create equal instances of these
        /// values.
        /// </summary>
        public static readonly CudaDevice None = new CudaDevice(-1);
        public static readonly CudaDevice First = new CudaDevice(0);

        private CudaDevice(int device)
        {
            m_device = device;
        }

        /// <summary>
        /// Returns the device identifier
        /// </summary>
        public int GetIdentifier()
        {
            return m_device;
        }

        public override bool Equals(object obj)
        {
            // Equal only to another CudaDevice with the same identifier; null or other types give
            // false.
            return m_device == (obj as CudaDevice)?.m_device;
        }

        public override int GetHashCode()
        {
            return m_device.GetHashCode();
        }

        public override string ToString()
        {
            // Uses the value equality of the operator, so any device with identifier -1 prints as
            // "No Device".
            if (this == None)
            {
                return "No Device";
            }

            return $"Device #{m_device}";
        }

        /// <summary>
        /// Compares 2 cuda device for equality
        /// </summary>
        public static bool operator ==(CudaDevice one, CudaDevice two)
        {
            return Equals(one, two);
        }

        /// <summary>
        /// Compares 2 cuda device for inequality
        /// </summary>
        public static bool operator !=(CudaDevice one, CudaDevice two)
        {
            return !Equals(one, two);
        }

        /// <summary>
        /// Creates a Cuda device from a valid identifier
        /// </summary>
        public static CudaDevice FromIdentifier(int id)
        {
            return new CudaDevice(id);
        }
    }
}
