using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Informations regarding a decision that was taken when selecting a decoder.
    /// </summary>
    [DataContract]
    public class DecoderSelectionLog
    {
        /// <summary>
        /// Decision to keep or not a specific decoder.
        /// </summary>
        [DataMember]
        public readonly DecoderAllocationDecision Decision;

        /// <summary>
        /// Log of information regardning the decision.
        /// </summary>
        [DataMember]
        public readonly string[] Log;

        /// <summary>
        /// Initialize instance.
        /// </summary>
        public DecoderSelectionLog(DecoderAllocationDecision decision, IEnumerable<string> log)
        {
            Decision = decision;
            // The sequence is copied, so later changes to the caller's collection do not affect
            // Log. A null sequence throws.
            Log = log.ToArray();
        }

        /// <summary>
        /// Initialize instance.
        /// </summary>
        public DecoderSelectionLog(DecoderAllocationDecision decision, string log)
        {
            Decision = decision;
            // A null log string is stored as a single null entry, not as an empty log.
            Log = new[] { log };
        }

        /// <summary>
        /// Initialize instance.
        /// </summary>
        public DecoderSelectionLog(DecoderAllocationDecision decision)
        {
            Decision = decision;
            // Log is always non-null after any constructor, so ToString and Join do not need null
            // checks.
            Log = new string[0];
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Each log entry goes on its own tab-indented line below the outcome.
            return $"Outcome: {Decision}\r\n\t" + string.Join("\r\n\t", Log);
        }
    }
}
