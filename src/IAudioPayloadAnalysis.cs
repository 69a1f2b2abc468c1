/*
 * Adds audio decoding parameters to what IPayloadAnalysis exposes.
 */
using Lantedor.VideoSurveillance.Common.Media;

namespace Lantedor.Media.Common
{
    public interface IAudioPayloadAnalysis : IPayloadAnalysis
    {
        IAudioDecodingParameters DecodingParameters { get; }
    }
}
