using System;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// DataContract enums serialize by member name, so renaming a member breaks stored or exchanged
    /// values.
    /// </summary>
    [DataContract]
    public enum MotionDetectionError
    {
        None,
        NoMotionData
    }

    /// <summary>
    /// Bit flags, so libraries combine with |: AvCodec | Nvidia is 0x5. All sets the four defined
    /// bits and four spare ones.
    /// </summary>
    [DataContract]
    [Flags]
    public enum EncoderLibrary
    {
        None = 0x0,

        /// <summary>
        /// Software encoders.
        /// </summary>
        AvCodec = 0x1,

        /// <summary>
        /// Intel Gpu encoders.
        /// </summary>
        IntelMediaSdk = 0x2,

        /// <summary>
        /// Each new library needs its own unused bit, staying within All.
        /// </summary>
        Nvidia = 0x04,
        VideoMetadata = 0x08,

        All = 0xff
    }

    /// <summary>
    /// Members take implicit ordinal values, so add new ones at the end to keep the existing
    /// numbers.
    /// </summary>
    [DataContract]
    public enum DecoderType
    {
        [EnumMember]
        None,
        [EnumMember]
        AvCodecLegacy,
        [EnumMember]
        Wavelet,
        [EnumMember]
        GeWavelet,
        [EnumMember]
        GeJpeg2000,
        [EnumMember]
        AmpleyeJpeg2000,
        [EnumMember]
        Nvidia,
        [EnumMember]
        QuickSync,
        [EnumMember]
        Omnicast,
        [EnumMember]
        AvCodec,
        [EnumMember]
        AvCodecH263,
        [EnumMember]
        All
    }

    [DataContract]
    public enum YuvColorSpace
    {
        /// <summary>
        /// rgbColorSpaceId == 0, not available or possibly incompletely defined, use default
        /// </summary>
        Unknown,
        
        /// <summary>
        /// Standard Y'UV color space with Kr=0.299 and Kb=0.114 (=Rec.BT601)
        /// https://en.wikipedia.org/wiki/YUV#Theory
        /// </summary>
        BT601,

        /// <summary>
        /// Y'UV color space with Kr=0.2126 and Kb=0.0722 (=Rec.BT709)
        /// https://en.wikipedia.org/wiki/YUV#Theory
        /// </summary>
        BT709
    }

    /// <summary>
    /// Implicit ordinals: inserting a format shifts the numeric values of all later ones.
    /// </summary>
    [DataContract]
    public enum VideoFrameFormat
    {
        [EnumMember]
        None,

        // Native formats
        [EnumMember]
        Iyuv, // YCbCr 4:2:0 planar, vertical order 
        [EnumMember]
        Bgra, // OpenGL RGBA

        /// <summary>
        /// Direct3D RGB
        /// </summary>
        [EnumMember]
        Bgr24,

        /// <summary>
        /// YCbCr 4:2:2
        /// </summary>
        [EnumMember]
        Yuy2,
        /// <summary>
        /// Nv12 is a full luma plane followed by one interleaved chroma plane.
        /// </summary>
        [EnumMember]
        Nv12,
        [EnumMember]
        Yuv422,
        [EnumMember]
        Yuv444,
    }

    [DataContract]
    public enum StreamAdditionalInfoKind
    {
        Aggregate,
        Sei,
        MotionMap
    }

    /// <summary>
    /// Reasons a decoder request is granted or refused. The three LoadExceeded values match the
    /// load fields of HardwareSpecificInformation.
    /// </summary>
    [DataContract]
    public enum DecoderAllocationDecision
    {
        [EnumMember]
        Accepted,
        [EnumMember]
        Fallback,
        [EnumMember]
        Incompatible,
        [EnumMember]
        Prohibited,
        [EnumMember]
        Disabled,
        [EnumMember]
        DecoderNotSupported,
        [EnumMember]
        DecoderNotSupportedOnDevice,
        [EnumMember]
        TooManyAllocation,
        [EnumMember]
        CodecDisabled,
        [EnumMember]
        InsufficientCapability,
        [EnumMember]
        InsufficientMemory,
        [EnumMember]
        MarkedAsUnusable,
        [EnumMember]
        NotEnoughResources,
        [EnumMember]
        GpuLoadExceeded,
        [EnumMember]
        MemoryControllerLoadExceeded,
        [EnumMember]
        VideoEngineLoadExceeded,
        [EnumMember]
        ResolutionNotSupported,
        [EnumMember]
        InsufficientResolution,
        [EnumMember]
        CodecNotSupported,
        [EnumMember]
        UnknownError,
        [EnumMember]
        Unresponsive,
        [EnumMember]
        OutdatedDriver,
    }

    /// <summary>
    /// Stored in GpuPerformanceInfo.Codec, so renaming a member affects saved benchmark data.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum EncodingType
    {
        [EnumMember]
        None,
        [EnumMember]
        Mjpeg,
        [EnumMember]
        Mpeg4,
        [EnumMember]
        H264,
        [EnumMember]
        H263,
        [EnumMember]
        Wavelet,
        [EnumMember]
        Jpeg2000,
        [EnumMember]
        AmpleyeJpeg2000,
        [EnumMember]
        Hevc,
        [EnumMember]
        Mpeg2,
        [EnumMember]
        Mxpeg,
        [EnumMember]
        Mjpeg2000,
        [EnumMember]
        NonVideoStartId,
        [EnumMember]
        MpegAudio,
        [EnumMember]
        G711,
        [EnumMember]
        G721,
        [EnumMember]
        Aac,
        [EnumMember]
        AdpcmMs,
        [EnumMember]
        Pcm,
        [EnumMember]
        AudioVideoEndId,
        [EnumMember]
        Overlay,
        [EnumMember]
        EncryptionKeys,
        [EnumMember]
        EncryptedData,
        [EnumMember]
        Metadata,
        [EnumMember]
        OnvifAnalytics,
    }

    /// <summary>
    /// Not a DataContract, unlike the other enums in this file.
    /// </summary>
    public enum ShutdownReason
    {
        Unknown,
        ServiceDomainDisposed,
        ServiceDomainDisposing,
        FatalDecodingFailure,
        HardwareDecodingDriverFailure,

        /// <summary>
        /// Exception was not caught by a major playback component.
        /// </summary>
        UnhandledException,

        /// <summary>
        /// Thread non-responsisiveness or deadlock.
        /// </summary>
        ThreadFreeze,

        /// <summary>
        /// Rendering thread abortion.
        /// </summary>
        RenderingThreadFailure,
        DecryptionFailure,
        NotEnoughResources,

        /// <summary>
        /// The shutdown was initiated by an operation outside of the media framework.
        /// </summary>
        ExternalComponent,

        /// <summary>
        /// The shutdown was initiated because a video processing provider failed to do its job.
        /// </summary>
        VideoProcessingWork,

        /// <summary>
        /// The shutdown was initiated because the video processing provider configuration was wrong.
        /// </summary>
        VideoProcessingConfig,

        /// <summary>
        /// The shutdown was initiated because the rendering manager failed to do its job.
        /// </summary>
        FatalRenderingFailure,

        /// <summary>
        /// The shutdown was initiated because the encoder failed to do its job.
        /// </summary>
        FatalEncoderFailure,

        /// <summary>
        /// The shutdown was initiated because the dewarper failed to do its job.
        /// </summary>
        FatalDewarperFailure,
        Refresh,
        Destroyed,
    }
}
