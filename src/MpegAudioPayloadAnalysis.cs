using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Analysis for mpeg1,2 audio payload.
    /// </summary>
    [DataContract]
    public class MpegAudioPayloadAnalysis : IAudioPayloadAnalysis
    {
        /// <summary>
        /// Audio decoding parameters for MpegAudio codec.
        /// </summary>
        [DataMember]
        public VideoSurveillance.Common.Media.IAudioDecodingParameters DecodingParameters { get; }

        /// <summary>
        /// Initializes a new instance of <see cref="MpegAudioPayloadAnalysis"/> class.
        /// </summary>
        /// <param name="decodingParameters">MpegAudio parameters.</param>
        public MpegAudioPayloadAnalysis(VideoSurveillance.Common.Media.IAudioDecodingParameters decodingParameters)
        {
            // Rejects null so DecodingParameters always holds a value when built through this
            // constructor; any audio decoding parameter implementation is accepted, not only a
            // specific MPEG type.
            Guard.ArgumentNotNull(decodingParameters, nameof(decodingParameters));
            DecodingParameters = decodingParameters;
        }
    }
}
