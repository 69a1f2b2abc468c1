using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Collection of decisions regarding to which decoder we should pick.
    /// </summary>
    [DataContract]
    public sealed class DecoderSelectionInquiries
    {
        /// <summary>
        /// List of decisions.
        /// </summary>
        [DataMember]
        private readonly List<DecoderSelectionDecision> m_decisions;

        /// <summary>
        /// All decisions.
        /// </summary>
        public ReadOnlyCollection<DecoderSelectionDecision> Decisions => m_decisions.AsReadOnly();

        /// <summary>
        /// Initialize instance.
        /// </summary>
        public DecoderSelectionInquiries()
        {
            m_decisions = new List<DecoderSelectionDecision>();
        }

        /// <summary>
        /// Add a decision.
        /// </summary>
        public void AddDecision(DecoderSelectionDecision selection)
        {
            // Order matters: SelectedDecoderType takes the last selected entry, so a later Accepted or
            // Fallback wins over an earlier one.
            m_decisions.Add(selection);
        }

        /// <summary>
        /// The decoder selected after inquiry.
        /// </summary>
        public DecoderType SelectedDecoderType => m_decisions.LastOrDefault(d => d.IsSelected)?.Decoder ?? DecoderType.None;
    }
}
