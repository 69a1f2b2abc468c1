using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Local availability information for Gpu decoding.
    /// </summary>
    [DataContract]
    public class AvailabilityInfo
    {
        /// <summary>
        /// Gets or sets value indicating whether gpu decoding is available on this machine.
        /// </summary>
        [DataMember]
        public bool Available;

        /// <summary>
        /// Gets or sets a message describing the source of incompatibility if any.
        /// </summary>
        [DataMember]
        public string Information;


        /// <summary>
        /// Leaves Available false and Information null.
        /// </summary>
        public AvailabilityInfo()
        {
        }

        /// <summary>
        /// Information describes the incompatibility; its value when Available is true is not
        /// constrained.
        /// </summary>
        public AvailabilityInfo(bool available, string information)
        {
            Available = available;
            Information = information;
        }
    }
}
