using Lantedor.VideoSurveillance.Common.Definitions;

using Lantedor.Memory;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Generic data transfered to input pin of a filter.
    /// </summary>
    public interface ISinkData : ICommonData, IGopContent, IGenerationData
    {
        /// <summary>
        /// FrameKind is the only member added to the combined base interfaces.
        /// </summary>
        FrameKind FrameKind { get; }
    }
}
