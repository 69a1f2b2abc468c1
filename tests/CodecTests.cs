/*
 * Tests codec descriptions and frame-layout arithmetic. SupportedCodec pairs an EncodingType with
 * encoder parameters whose Resolution is a size cap, where Resolution.Zero means no cap. It
 * decides whether a stream format is accepted and what output size to use. EncodingType extension
 * methods sort types into video, audio and metadata ranges and decide what MP4 can carry, partly
 * based on a shared configuration switch. FrameFormatConversionParameters reads a decoded frame's
 * plane layout and computes the plane offsets, strides and total byte length of a target format.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Lantedor.Memory;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Xunit;

namespace Lantedor.Media.Common.Tests
{
    public class CodecTests
    {
        /// <summary>
        /// Builds a stream format whose payload analysis reports the given frame size. Supports
        /// compares this size against the codec's cap.
        /// </summary>
        private static EncodingFormatInfo Video(EncodingType type, int width, int height)
        {
            return new EncodingFormatInfo(type, new VideoPayloadAnalysis(new Resolution(width, height)));
        }

        [Fact]
        public void SupportsItsCodecUpToItsResolution()
        {
            // A 1920x1080 cap accepts 1280x720 and rejects 3840x2160 and a zero size. A format
            // without payload analysis is accepted because it has no size to check.
            var codec = new SupportedCodec(EncodingType.H264, new NoEncoderParameters(new Resolution(1920, 1080)));

            Assert.True(codec.Supports(Video(EncodingType.H264, 1280, 720)));
            Assert.False(codec.Supports(Video(EncodingType.H264, 3840, 2160)));
            Assert.False(codec.Supports(Video(EncodingType.H264, 0, 0)));
            Assert.False(codec.Supports(Video(EncodingType.Hevc, 1280, 720)));
            Assert.True(codec.Supports(new EncodingFormatInfo(EncodingType.H264, NoPayloadAnalysis.None)));
            // NoEncoderParameters.Instance equals a Zero resolution (see
            // EncoderParametersCompareEveryValue). With that cap, even 3840x2160 is accepted.
            Assert.True(new SupportedCodec(EncodingType.H264, NoEncoderParameters.Instance).Supports(Video(EncodingType.H264, 3840, 2160)));
            Assert.Throws<ArgumentNullException>(() => new SupportedCodec(EncodingType.H264, null));

            // Hand-written XML checks the data-contract shape. The parameters are chosen by the
            // i:type attribute, and Resolution is read from elements named after its fields,
            // m_height and m_width.
            var read = (SupportedCodec)new DataContractSerializer(typeof(SupportedCodec), new[] { typeof(NoEncoderParameters) }).ReadObject(XmlReader.Create(new StringReader(
                "<SupportedCodec xmlns='http://schemas.datacontract.org/2004/07/Lantedor.Media.Common' xmlns:i='http://www.w3.org/2001/XMLSchema-instance'>" +
                "<EncoderParameters i:type='NoEncoderParameters'><Resolution><m_height>720</m_height><m_width>1280</m_width></Resolution></EncoderParameters></SupportedCodec>")));
            Assert.Equal(new Resolution(1280, 720), read.EncoderParameters.Resolution);

            var serializer = new DataContractSerializer(typeof(SupportedCodec), new[] { typeof(EncoderParameters) });
            var stream = new MemoryStream();
            // Round-tripping through DataContractSerializer must give a codec equal to the
            // original, so equality covers every serialized value.
            var h264 = new SupportedCodec(EncodingType.H264, new EncoderParameters(4000, true, 30, new Resolution(1280, 720), -1, 25));
            serializer.WriteObject(stream, h264);
            stream.Position = 0;
            Assert.Equal(h264, serializer.ReadObject(stream));
        }

        [Fact]
        public void OutputResolutionIsCappedAndSnappedToMacroBlocks()
        {
            var unlimited = new SupportedCodec(EncodingType.H264, NoEncoderParameters.Instance);
            var capped = new SupportedCodec(EncodingType.H264, new NoEncoderParameters(new Resolution(1280, 720)));

            // Without a cap, the height 1080 is rounded up to 1088 and the width 1920 is kept. A
            // size that is not a block multiple grows and is not cut.
            Assert.Equal(new Resolution(1920, 1088), unlimited.GetOutputResolution(new Resolution(1920, 1080)));
            // The cap is applied as well. 1920x1080 is reduced to the 1280x720 limit, and 640x480
            // is already under the limit and is returned unchanged.
            Assert.Equal(new Resolution(1280, 720), capped.GetOutputResolution(new Resolution(1920, 1080)));
            Assert.Equal(new Resolution(640, 480), capped.GetOutputResolution(new Resolution(640, 480)));
        }

        [Fact]
        public void Mp4FormatsFollowTheExoticFormatsSetting()
        {
            Assert.True(EncodingType.H264.IsVideoSupportedByMp4Format());
            Assert.False(EncodingType.Mjpeg.IsVideoSupportedByMp4Format());
            Assert.True(EncodingType.Aac.IsAudioSupportedByMp4Format());
            Assert.False(EncodingType.G711.IsAudioSupportedByMp4Format());
            Assert.Contains(RenderingTransformation.Mirror, Mp4Formats.HandledTransformations);

            // AllowExoticMp4Formats is process-wide state. The finally block restores false so
            // that other tests see the default, where Mjpeg is not accepted for MP4.
            VideoFeaturesConfigurationSection.Default.AllowExoticMp4Formats = true;
            try
            {
                Assert.True(EncodingType.Mjpeg.IsVideoSupportedByMp4Format());
            }
            finally
            {
                VideoFeaturesConfigurationSection.Default.AllowExoticMp4Formats = false;
            }
        }

        [Theory]
        [InlineData(EncodingType.None, false, false, false)]
        [InlineData(EncodingType.Mjpeg, true, false, false)]
        [InlineData(EncodingType.Mjpeg2000, true, false, false)]
        [InlineData(EncodingType.MpegAudio, false, true, false)]
        [InlineData(EncodingType.Pcm, false, true, false)]
        [InlineData(EncodingType.Overlay, false, false, true)]
        [InlineData(EncodingType.OnvifAnalytics, false, false, true)]
        public void EncodingTypesFallInOneRange(EncodingType type, bool video, bool audio, bool metadata)
        {
            // Each type falls in at most one range, and None falls in none.
            Assert.Equal((video, audio, metadata), (type.IsVideo(), type.IsAudio(), type.IsMetadata()));
        }

        [Fact]
        public void IntraCodecsAndAudioTypesAreListed()
        {
            Assert.True(EncodingType.Mjpeg2000.AllFramesAreKeyFrames());
            Assert.False(EncodingType.H264.AllFramesAreKeyFrames());
            // Every type listed in AllAudioTypes must also pass IsAudio, so the list and the range
            // check cannot drift apart.
            Assert.All(EncodingTypeExtensions.AllAudioTypes, type => Assert.True(type.IsAudio()));
        }

        [Fact]
        public void EncoderParametersCompareEveryValue()
        {
            var parameters = new EncoderParameters(4000000, true, 30, new Resolution(1920, 1080), EncoderParameters.DefaultImageQuality);
            var smaller = parameters.With(new Resolution(1280, 720));

            // The five-argument form with DefaultImageQuality equals the six-argument form with -1
            // and 30, and has the same hash. Changing only the sixth value to 25 makes the two
            // unequal.
            Assert.Equal(parameters, new EncoderParameters(4000000, true, 30, new Resolution(1920, 1080), -1, 30));
            Assert.Equal(parameters.GetHashCode(), new EncoderParameters(4000000, true, 30, new Resolution(1920, 1080), -1).GetHashCode());
            Assert.NotEqual(parameters, new EncoderParameters(4000000, true, 30, new Resolution(1920, 1080), -1, 25));
            // With keeps bitrate and frame rate and replaces only the resolution.
            Assert.Equal((new Resolution(1280, 720), 4000000, 30), (smaller.Resolution, smaller.Bitrate, smaller.TargetFrameRate));
            Assert.Equal(new NoEncoderParameters(Resolution.Zero), NoEncoderParameters.Instance);
            Assert.NotEqual(new NoEncoderParameters(new Resolution(1, 1)), NoEncoderParameters.Instance);
        }

        [Fact]
        public void CodecExceptionNamesTheUnsupportedEncoding()
        {
            var inner = new InvalidOperationException();
            var exception = new EncodingCodecException(EncodingType.Hevc, "No encoder", inner);

            // When a message is given, the encoding is added in parentheses. Without one, the
            // message is only "Unsupported encoding X.".
            Assert.Equal("No encoder (Unsupported encoding Hevc)", exception.Message);
            Assert.Same(inner, exception.InnerException);
            Assert.Equal("Unsupported encoding Mxpeg.", new EncodingCodecException(EncodingType.Mxpeg).Message);
            Assert.Equal(EncodingType.Mxpeg, new EncodingCodecException(EncodingType.Mxpeg, "No encoder").UnsupportedEncoding);
        }
    }

    public class FrameFormatConversionTests
    {
        /// <summary>
        /// A caller's decoded frame: only its layout is read.
        /// </summary>
        private sealed class DecodedFrame : IStandAloneFrame, IDecodedFrameData
        {
            /// <summary>
            /// Only the layout values given here are read by the conversion. The members that throw
            /// NotSupportedException would fail the test if pixel data or rendering were touched.
            /// </summary>
            public DecodedFrame(VideoFrameFormat format, int width, int height, int strideY, int strideUv, int uOffset, int vOffset)
            {
                Format = format;
                Size = Dimensions = new Size(width, height);
                (StrideY, StrideUv, UOffset, VOffset) = (strideY, strideUv, uOffset, vOffset);
            }

            public bool IsDisposed { get; private set; }
            public VideoFrameFormat Format { get; }
            public Size Size { get; }
            public Size Dimensions { get; }
            public int StrideY { get; }
            public int StrideUv { get; }
            public int UOffset { get; }
            public int VOffset { get; }
            public IDecodedFrameData GetInternalFrameData() => this;
            public void Dispose() => IsDisposed = true;

            public byte[] InternalData => throw new NotSupportedException();
            public Size ViewableSize => Size;
            public CropDimension CropDimension { get; set; }
            public bool IsFrameHidden => false;
            public int DataSize => 0;
            public bool IsInterlaced { get; set; }
            public YuvColorSpace ColorSpace => YuvColorSpace.BT709;
            public IStreamAdditionalInfo AdditionalInfo => null;
            public GopMembership GopMembership => null;
            public FrameKind FrameKind => FrameKind.None;
            public CommonDataKind Kind => CommonDataKind.EncodedFrame;
            public bool IsKeyFrame => true;
            public DateTime Timestamp { get; set; }
            public Generation Generation { get; set; }
            public IStandAloneFrame AsStandAloneFrame(IBufferPool bufferPool) => this;
            public void RenderToBitmap(IntPtr bitmapPtr, int bitmapLength) => throw new NotSupportedException();
            public void RenderToBitmap(byte[] buffer) => throw new NotSupportedException();
            public int SerializeTo(IntPtr buffer, int maxLength, out int extendedSize) => throw new NotSupportedException();
            public void SerializeExtendedBufferTo(IntPtr extendedBuffer, int extendedBufferLength) => throw new NotSupportedException();
            public void AddReference() { }
            public void Release() { }
        }

        /// <summary>
        /// An Iyuv frame of 1000x500 with luma stride 1024, chroma stride 512, U at 600000 and V at
        /// 800000. These values show up unchanged in the Source layout.
        /// </summary>
        private static DecodedFrame Source() => new DecodedFrame(VideoFrameFormat.Iyuv, 1000, 500, 1024, 512, 600000, 800000);

        /// <summary>
        /// Each pair is (offset, stride) for 1920x1080. For Iyuv: Y at 0 with stride 1920, U at
        /// 1920*1080 = 2073600 with stride 960, V after 960*540 bytes at 2592000, and 3110400 bytes
        /// in all. Yuv422 keeps full-height chroma, so V is at 2073600 + 960*1080 = 3110400. Nv12
        /// interleaves U and V in one plane with stride 1920. Bgra and Bgr24 have a single plane
        /// with stride 1920*4 or 1920*3.
        /// </summary>
        [Theory]
        [InlineData(VideoFrameFormat.Yuv422, new[] { 0, 1920, 2073600, 960, 3110400, 960 }, 4147200)]
        [InlineData(VideoFrameFormat.Iyuv, new[] { 0, 1920, 2073600, 960, 2592000, 960 }, 3110400)]
        [InlineData(VideoFrameFormat.Nv12, new[] { 0, 1920, 2073600, 1920 }, 3110400)]
        [InlineData(VideoFrameFormat.Bgra, new[] { 0, 7680 }, 8294400)]
        [InlineData(VideoFrameFormat.Bgr24, new[] { 0, 5760 }, 6220800)]
        public void ComputesTheTargetLayoutOfEachFormat(VideoFrameFormat format, int[] planes, int size)
        {
            // The target encoding comes from the last argument (Mjpeg), not from the second
            // (H264).
            var target = new FrameFormatConversionParameters(Source(), EncodingType.H264, format, new Resolution(1920, 1080), EncodingType.Mjpeg).Target;

            Assert.Equal(planes, Flatten(target));
            Assert.Equal(size, target.RequiredDataLength);
            Assert.Equal((EncodingType.Mjpeg, format), (target.EncodingType, target.Format));
            // No format here has a fourth plane, so index 3 falls back to (0, 0).
            Assert.Equal(Tuple.Create(0, 0), target.GetPlaneOrDefault(3));
        }

        /// <summary>
        /// Turns the list of (offset, stride) planes into one flat array, so that one assertion can
        /// compare the whole layout.
        /// </summary>
        private static int[] Flatten(FrameFormatConversionParameters.FrameScaleInfo info)
        {
            var values = new int[info.Planes.Count * 2];
            for (int i = 0; i < info.Planes.Count; i++)
            {
                (values[2 * i], values[2 * i + 1]) = (info.Planes[i].Item1, info.Planes[i].Item2);
            }

            return values;
        }

        [Fact]
        public void SourceLayoutComesFromTheFramesOwnData()
        {
            var frame = Source();
            var parameters = new FrameFormatConversionParameters(frame, EncodingType.H264, VideoFrameFormat.Bgra, new Resolution(640, 360), EncodingType.Mjpeg);

            // The source layout is copied from the frame's own offsets and strides and not
            // computed from its size.
            Assert.Equal(new[] { 0, 1024, 600000, 512, 800000, 512 }, Flatten(parameters.Source));
            Assert.Equal(1000000, parameters.Source.RequiredDataLength);
            Assert.Equal(new Resolution(1000, 500), parameters.Source.Resolution);
            // The constructor disposes the frame it was given after reading the layout.
            Assert.True(frame.IsDisposed);
            Assert.Contains("Target:\r\nFormat Bgra", parameters.ToString());
        }

        [Fact]
        public void RefusesUnknownFormatsAndEmptyResolutions()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new FrameFormatConversionParameters(Source(), EncodingType.H264, VideoFrameFormat.Yuv444, new Resolution(64, 64), EncodingType.H264));
            Assert.Throws<ArgumentOutOfRangeException>(() => new FrameFormatConversionParameters(Source(), EncodingType.H264, VideoFrameFormat.None, new Resolution(64, 64), EncodingType.H264));
            // A zero height is rejected with the base ArgumentException. Unsupported formats such
            // as Yuv444 and None give ArgumentOutOfRangeException.
            Assert.Throws<ArgumentException>(() => new FrameFormatConversionParameters(Source(), EncodingType.H264, VideoFrameFormat.Iyuv, new Resolution(64, 0), EncodingType.H264));
        }

        [Theory]
        [InlineData(VideoFrameFormat.Bgra, true, false, 4)]
        [InlineData(VideoFrameFormat.Bgr24, true, false, 3)]
        [InlineData(VideoFrameFormat.Nv12, false, true, 0)]
        [InlineData(VideoFrameFormat.None, false, false, 0)]
        public void FormatsAreRgbYuvOrNeither(VideoFrameFormat format, bool rgb, bool yuv, int bytesPerPixel)
        {
            Assert.Equal((rgb, yuv), (format.IsRgb(), format.IsYuv()));
            if (rgb)
            {
                Assert.Equal(bytesPerPixel, format.RGBBytesPerPixel());
            }
            else
            {
                // RGBBytesPerPixel is defined only for RGB formats. It throws for YUV formats and
                // for None alike.
                Assert.Throws<InvalidOperationException>(() => format.RGBBytesPerPixel());
            }
        }
    }
}
