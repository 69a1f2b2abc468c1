// Stand-in for the Lantedor.VideoSurveillance.Common assemblies (shared definitions, audio
// parameters, rendering enums), which can't be had here. Only the members this library calls.
using System.Runtime.Serialization;

namespace Lantedor.VideoSurveillance.Common.Definitions
{
    public enum CommonDataKind
    {
        EncodedFrame,
        StreamEventContainer
    }

    public enum FrameKind
    {
        None,
        EncodedFrame
    }

    public interface ICommonData
    {
        CommonDataKind Kind { get; }
    }

    /// <summary>
    /// Marker of a non-video event carried in a stream.
    /// </summary>
    public interface IStreamEvent
    {
    }
}

namespace Lantedor.VideoSurveillance.Common.Media
{
    public interface IAudioDecodingParameters
    {
    }

    [DataContract]
    public class AacCodecParameters : IAudioDecodingParameters
    {
    }
}

namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    public enum RenderingTransformation
    {
        Mirror
    }
}
