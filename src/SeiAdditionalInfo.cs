using System;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Byte payload representing a SEI metadata
    /// </summary>
    [DataContract]
    public class SeiAdditionalInfo : IStreamAdditionalInfo
    {
        /// <summary>
        /// Raw byte payload for the SEI (no NAL startcode)
        /// </summary>
        [DataMember] public byte[] SeiPayload { get; }

        /// <summary>
        /// Returns the type of this object
        /// </summary>
        public StreamAdditionalInfoKind Kind => StreamAdditionalInfoKind.Sei;

        /// <summary>
        /// Instantiates a new instance of SEI Stream additional info
        /// </summary>
        public SeiAdditionalInfo(byte[] seiPayload)
        {
            // Rejects null only; an empty payload is accepted.
            Guard.NotNull(seiPayload, nameof(seiPayload));
            // The array is kept as given, so changes made by the caller show through.
            SeiPayload = seiPayload;
        }
    }
}
