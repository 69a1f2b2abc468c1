using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Contains additional payload information for video streams like H264 or MJpeg.
    /// </summary>
    [NetExport]
    public interface IVideoPayloadAnalysis : IPayloadAnalysis
    {
        /// <summary>
        /// Access the video resolution. Can reside in the stream, can be advertized externally and must not be trusted.
        /// </summary>
        Resolution Resolution { get; set; }

        /// <summary>
        /// Number of reference frame used by the encoding.
        /// </summary>
        int NumRefFrames { get; set; }

        /// <summary>
        /// Access the yuv color space.
        /// </summary>
        YuvColorSpace ColorSpace { get; set; }
    }

    /// <summary>
    /// Contains additional payload information for video streams like H264 or MJpeg.
    /// </summary>
    [DataContract]
    public class VideoPayloadAnalysis : IVideoPayloadAnalysis
    {
        /// <summary>
        /// Creates an analysis with every value at its default.
        /// </summary>
        public VideoPayloadAnalysis() { }

        /// <summary>
        /// Copies field by field. Resolution and ColorSpace are copied as they are, not duplicated.
        /// </summary>
        public VideoPayloadAnalysis(VideoPayloadAnalysis copy)
        {
            Resolution = copy.Resolution;
            NumRefFrames = copy.NumRefFrames;
            ColorSpace = copy.ColorSpace;
        }

        public VideoPayloadAnalysis(Resolution res)
        {
            Resolution = res;
        }

        /// <summary>
        /// Data contract members: adding, renaming or removing one changes what the other side of
        /// the serializer sees.
        /// </summary>
        [DataMember]
        public Resolution Resolution { get; set; }

        [DataMember]
        public int NumRefFrames { get; set; }

        [DataMember]
        public YuvColorSpace ColorSpace { get; set; }

        /// <summary>
        /// A shared sentinel compared by reference in ToString. An equal but separate instance
        /// still prints its values.
        /// </summary>
        public static readonly IPayloadAnalysis None = new VideoPayloadAnalysis();

        /// <inheritdoc />
        public override string ToString()
        {
            return ReferenceEquals(this, None) ? "(none)" : $"Resolution: {Resolution}, NumRefFrames: {NumRefFrames}, ColorSpace: {ColorSpace}";
        }
    }
}
