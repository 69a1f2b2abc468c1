using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Analysis for aac audio payload.
    /// </summary>
    [DataContract]
    public class AacPayloadAnalysis : IAudioPayloadAnalysis
    {
        /// <summary>
        /// Audio decoding parameters for AAC codec.
        /// </summary>
        [DataMember]
        public VideoSurveillance.Common.Media.AacCodecParameters DecodingParameters { get; }

        /// <summary>
        /// Explicit implementation so the class exposes the concrete AAC parameter type publicly
        /// while still satisfying the interface, which only needs the general decoding parameters.
        /// </summary>
        VideoSurveillance.Common.Media.IAudioDecodingParameters IAudioPayloadAnalysis.DecodingParameters => DecodingParameters;

        /// <summary>
        /// Initializes a new instance of <see cref="AacPayloadAnalysis"/> class.
        /// </summary>
        /// <param name="aacParameters">AAC parameters.</param>
        public AacPayloadAnalysis(VideoSurveillance.Common.Media.AacCodecParameters aacParameters)
        {
            // A null parameter set is rejected here, so DecodingParameters is never null on an
            // instance built through this constructor.
            Guard.ArgumentNotNull(aacParameters, nameof(aacParameters));
            DecodingParameters = aacParameters;
        }
    }
}
