using Lantedor.Memory;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Represents a basic video frame.
    /// This interface is meant to support video encoded in either a native/proprietary representation,
    /// or in a compressed format supported by viewing devices.
    /// </summary>
    public interface IVideoFrame : IViewableFrame, IGopMember
    {
        int DataSize { get; }
        bool IsInterlaced { get; set; }

        VideoFrameFormat Format { get; }
        YuvColorSpace ColorSpace { get; }

        /// <summary>
        /// Not serializable.
        /// </summary>
        IStreamAdditionalInfo AdditionalInfo { get; }

        /// <summary>
        /// The standalone frame draws its buffers from the given pool.
        /// </summary>
        IStandAloneFrame AsStandAloneFrame(IBufferPool bufferPool);
    }
}
