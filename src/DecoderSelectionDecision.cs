using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Decision took when selecting a decoder.
    /// </summary>
    [DataContract]
    public sealed class DecoderSelectionDecision
    {
        /// <summary>
        /// Decision log for this decoder.
        /// </summary>
        [DataMember]
        public readonly DecoderSelectionLog DecisionLog;

        /// <summary>
        /// Type of decoder.
        /// </summary>
        [DataMember]
        public readonly DecoderType Decoder;

        /// <summary>
        /// Is this decoder selected.
        /// </summary>
        public bool IsSelected => DecisionLog.Decision == DecoderAllocationDecision.Accepted
                               || DecisionLog.Decision == DecoderAllocationDecision.Fallback;

        /// <summary>
        /// Initialize instance.
        /// </summary>
        public DecoderSelectionDecision(DecoderType decoder, DecoderSelectionLog decisionLog)
        {
            Decoder = decoder;
            DecisionLog = decisionLog;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"Decision for decoder {Decoder}\r\n{DecisionLog}";
        }
    }
}
