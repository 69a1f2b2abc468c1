using System;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Defines the arguments used in an event notifying an acceleration method change event.
    /// </summary>
    [DataContract]
    public class DecodingModeChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Current decoder type in use.
        /// </summary>
        [DataMember]
        public DecoderType DecoderType { get; private set; }

        /// <summary>
        /// Current video frame format used by the decoder.
        /// </summary>
        [DataMember]
        public VideoFrameFormat FrameFormat { get; private set; }

        /// <summary>
        /// All inquiries made when resolving decoder selection.
        /// </summary>
        [DataMember]
        public DecoderSelectionInquiries Inquiries { get; private set; }

        /// <summary>
        /// Return true if the decoder can handle digital zoom inside its implementation, false otherwise.
        /// </summary>
        [DataMember]
        public bool HandlesDigitalZoom { get; set; }

        /// <summary>
        /// Initializes a new instance of a <see cref="DecodingModeChangeEventArgs"/> class.
        /// </summary>
        public DecodingModeChangeEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of a <see cref="DecodingModeChangeEventArgs"/> class.
        /// </summary>
        public DecodingModeChangeEventArgs(DecoderType decoderType, VideoFrameFormat frameFormat, DecoderSelectionInquiries inquiries)
        {
            DecoderType = decoderType;
            FrameFormat = frameFormat;
            Inquiries = inquiries;
            // Derived from the decoder type, but the setter allows it to be overridden later. The
            // parameterless constructor leaves it false.
            HandlesDigitalZoom = decoderType.HandlesDigitalZoom();
        }
    }
}
