/*
 * Drives encoded frames through the same two-part native serialization the program uses. A header
 * is written first, and that call also reports the size of an extended buffer; the extended buffer
 * is written next, and both are then read back into a buffer drawn from a pool. The side-data
 * helpers are checked for lookup by kind, for merging several infos into one and for byte
 * serialization. The null checks on constructors and the return of pooled buffers to their pool
 * are covered as well.
 */
using System;
using System.Runtime.InteropServices;
using Lantedor.Memory;
using Lantedor.VideoSurveillance.Common.Media;
using Xunit;

namespace Lantedor.Media.Common.Tests
{
    public class EncodedFrameTests
    {
        /// <summary>
        /// Its length also sets the buffer size asked of the pool and the offset at which the
        /// corruption test writes.
        /// </summary>
        private static readonly byte[] Payload = { 0, 0, 0, 1, 0x65, 0x88, 0x84, 0x21 };

        private static IBuffer Fill(IBufferPool pool, byte[] bytes)
        {
            var buffer = pool.GetBuffer(bytes.Length, "test");
            Array.Copy(bytes, buffer.Data, bytes.Length);
            // DataSize records how many bytes are payload; the tests compare only that many bytes
            // of Data.
            buffer.DataSize = bytes.Length;
            return buffer;
        }

        /// <summary>
        /// Writes the frame as the program does, then hands the written bytes to read.
        /// </summary>
        private static T RoundTrip<T>(EncodedFrame frame, Func<IntPtr, int, IntPtr, int, T> read, Action<IntPtr, int> change = null)
        {
            // Offers 64 bytes of header space; SerializeTo returns how many of them it used.
            IntPtr header = Marshal.AllocHGlobal(64);
            IntPtr extended = IntPtr.Zero;
            try
            {
                // SerializeTo has to run first, because only it reports extendedSize, which sizes
                // the second allocation.
                int headerSize = frame.SerializeTo(header, 64, out int extendedSize);
                extended = Marshal.AllocHGlobal(extendedSize);
                frame.SerializeExtendedBufferTo(extended, extendedSize);
                // The optional hook can alter the extended bytes before they are read back, which
                // is how the failure test corrupts the side data.
                change?.Invoke(extended, extendedSize);
                return read(header, headerSize, extended, extendedSize);
            }
            finally
            {
                Marshal.FreeHGlobal(header);
                // If the extended allocation was never made, the pointer is still IntPtr.Zero,
                // which FreeHGlobal ignores.
                Marshal.FreeHGlobal(extended);
            }
        }

        [Fact]
        public void RoundTripsThroughNativeMemoryWithItsSideData()
        {
            var pool = new BufferPool();
            var buffer = Fill(pool, Payload);
            var motion = new MotionMap();
            // Sets up a 4 by 2 map with the single cell (1,1) marked, which is checked again after
            // the round trip.
            motion.SetMapDimensions(4, 2);
            motion.SetMotion(1, 1, true);
            var info = new StreamAdditionalInfoCollection { new SeiAdditionalInfo(new byte[] { 5, 6 }), motion };
            var analysis = new VideoPayloadAnalysis(new Resolution(1280, 720)) { NumRefFrames = 3, ColorSpace = YuvColorSpace.BT709 };
            var frame = new EncodedFrame(buffer, true, new EncodingFormatInfo(EncodingType.H264, analysis), info)
            {
                Timestamp = new DateTime(2026, 12, 14, 8, 30, 0, 250)
            };

            // Setting the frame's timestamp also stamps the underlying buffer's FrameTime.
            Assert.Equal(frame.Timestamp, buffer.FrameTime);
            Assert.Equal("H264 key frame at 2026-12-14 08:30:00.250", frame.ToString());

            // The copy's payload is placed in a buffer drawn from the same pool.
            var copy = RoundTrip(frame, (h, hs, e, es) => EncodedFrame.DeSerializeFrom(h, hs, e, es, pool));
            Assert.True(copy.IsKeyFrame);
            Assert.Equal(EncodingType.H264, copy.EncodingInfo.EncodingType);
            Assert.Equal(Payload, copy.Buffer.Data.FirstBytes(copy.Buffer.DataSize));
            var copiedAnalysis = Assert.IsType<VideoPayloadAnalysis>(copy.EncodingInfo.PayloadAnalysis);
            // The analyses are compared by their text form, which shows resolution, reference
            // frame count and color space all survived.
            Assert.Equal(analysis.ToString(), copiedAnalysis.ToString());
            // Side data comes back as a collection, and Get looks inside it for the requested
            // kind.
            var sei = (SeiAdditionalInfo)StreamAdditionalInfo.Get(copy.AdditionalInfo, StreamAdditionalInfoKind.Sei);
            Assert.Equal(new byte[] { 5, 6 }, sei.SeiPayload);
            Assert.True(((MotionMap)StreamAdditionalInfo.Get(copy.AdditionalInfo, StreamAdditionalInfoKind.MotionMap)).IsMotion(1, 1));

            frame.Dispose();
            // Disposing the frame releases its buffer to the pool, so the next request of the same
            // size gets that very array back.
            Assert.Same(buffer.Data, pool.GetBuffer(Payload.Length, "test").Data);
        }

        [Fact]
        public void FrameWithoutSideDataComesBackWithout()
        {
            var pool = new BufferPool();
            var frame = new EncodedFrame(Fill(pool, Payload), false, new EncodingFormatInfo(EncodingType.Mjpeg, NoPayloadAnalysis.None));

            var copy = RoundTrip(frame, (h, hs, e, es) => EncodedFrame.DeSerializeFrom(h, hs, e, es, pool));

            Assert.False(copy.IsKeyFrame);
            // A frame built without side data comes back with null, not with an empty collection.
            Assert.Null(copy.AdditionalInfo);
            // The NoPayloadAnalysis.None sentinel is restored as an equal value.
            Assert.Equal(NoPayloadAnalysis.None, copy.EncodingInfo.PayloadAnalysis);
            Assert.Equal(Payload, copy.Buffer.Data.FirstBytes(copy.Buffer.DataSize));
        }

        [Fact]
        public void AudioAnalysisKeepsItsParameters()
        {
            var pool = new BufferPool();
            var analysis = new MpegAudioPayloadAnalysis(new AacCodecParameters());
            var frame = new EncodedFrame(Fill(pool, Payload), true, new EncodingFormatInfo(EncodingType.MpegAudio, analysis));

            var copy = RoundTrip(frame, (h, hs, e, es) => EncodedFrame.DeSerializeFrom(h, hs, e, es, pool));

            var audio = Assert.IsType<MpegAudioPayloadAnalysis>(copy.EncodingInfo.PayloadAnalysis);
            // The concrete codec-parameter type survives, not just the outer analysis type.
            Assert.IsType<AacCodecParameters>(audio.DecodingParameters);
            Assert.Throws<ArgumentNullException>(() => new MpegAudioPayloadAnalysis(null));
            Assert.Throws<ArgumentNullException>(() => new AacPayloadAnalysis(null));
        }

        [Fact]
        public void OnlyTheSharedVideoSentinelPrintsAsNone()
        {
            // Builds an analysis by copying another one, to show that a copy prints its values
            // rather than "(none)".
            var analysis = new VideoPayloadAnalysis(new VideoPayloadAnalysis(new Resolution(640, 480)) { NumRefFrames = 1 });

            Assert.Equal("(none)", VideoPayloadAnalysis.None.ToString());
            // A default-constructed analysis also prints its zero values; only the shared None
            // instance prints "(none)".
            Assert.Equal("Resolution: 0x0, NumRefFrames: 0, ColorSpace: Unknown", new VideoPayloadAnalysis().ToString());
            Assert.Equal("Resolution: 640x480, NumRefFrames: 1, ColorSpace: Unknown", analysis.ToString());
        }

        [Fact]
        public void UnreadableSideDataReleasesTheBufferAndThrows()
        {
            var pool = new BufferPool();
            var frame = new EncodedFrame(Fill(pool, Payload), true, new EncodingFormatInfo(EncodingType.H264, NoPayloadAnalysis.None),
                new SeiAdditionalInfo(new byte[] { 1 }));
            // Taking and then releasing a spare buffer leaves one idle array in the pool, since
            // the frame still holds its own buffer.
            var spare = pool.GetBuffer(Payload.Length, "spare");
            spare.Release();

            Assert.ThrowsAny<Exception>(() => RoundTrip(frame, (h, hs, e, es) => EncodedFrame.DeSerializeFrom(h, hs, e, es, pool),
                (extended, size) => Marshal.Copy(new byte[] { (byte)'x' }, 0, extended + Payload.Length, 1)));
            // Getting the spare array back shows that the failed read returned the buffer it had
            // taken to the pool.
            Assert.Same(spare.Data, pool.GetBuffer(Payload.Length, "test").Data);
        }

        [Fact]
        public void RefusesMissingBufferOrEncodingInfo()
        {
            var info = new EncodingFormatInfo(EncodingType.H264, NoPayloadAnalysis.None);
            Assert.Throws<ArgumentNullException>(() => new EncodedFrame(null, true, info));
            Assert.Throws<ArgumentNullException>(() => new EncodedFrame(new BufferPool().GetBuffer(1, "test"), true, null));
            Assert.Throws<ArgumentNullException>(() => new EncodingFormatInfo(EncodingType.H264, null));
        }
    }

    public class StreamSideDataTests
    {
        [Fact]
        public void ExtractsZeroOneOrManyInfosAsOne()
        {
            var sei = new SeiAdditionalInfo(new byte[0]);
            // An empty sequence extracts as null, a single info as itself, and several infos as
            // one Aggregate collection holding them.
            Assert.Null(new IStreamAdditionalInfo[0].ExtractAsSingleInfo());
            Assert.Same(sei, new IStreamAdditionalInfo[] { sei }.ExtractAsSingleInfo());

            var many = new IStreamAdditionalInfo[] { sei, new MotionMap() }.ExtractAsSingleInfo();
            var collection = Assert.IsType<StreamAdditionalInfoCollection>(many);
            Assert.Equal(StreamAdditionalInfoKind.Aggregate, collection.Kind);
            Assert.Equal(2, collection.Count);
        }

        [Fact]
        public void GetFindsTheKindAskedInNestedCollections()
        {
            var sei = new SeiAdditionalInfo(new byte[] { 9 });
            var motion = new MotionMap();
            // The Sei info sits one level down inside an inner collection, so Get has to search
            // nested collections.
            var nested = new StreamAdditionalInfoCollection { new StreamAdditionalInfoCollection { sei }, motion };

            Assert.Same(sei, StreamAdditionalInfo.Get(nested, StreamAdditionalInfoKind.Sei));
            Assert.Same(motion, StreamAdditionalInfo.Get(nested, StreamAdditionalInfoKind.MotionMap));
            // Asking a lone info for another kind, or asking null, yields null rather than
            // throwing.
            Assert.Null(StreamAdditionalInfo.Get(sei, StreamAdditionalInfoKind.MotionMap));
            Assert.Null(StreamAdditionalInfo.Get(null, StreamAdditionalInfoKind.Sei));
        }

        [Fact]
        public void SerializesNullAsNothingAndKeepsConcreteTypes()
        {
            // Null serializes to zero bytes, and zero bytes deserialize back to null.
            Assert.Empty(StreamAdditionalInfo.Serialize(null));
            Assert.Null(StreamAdditionalInfo.Deserialize(new byte[0]));

            var info = new StreamAdditionalInfoCollection { new SeiAdditionalInfo(new byte[] { 1, 2, 3 }) };
            // The round trip keeps both the collection type and the concrete type of its element.
            var copy = Assert.IsType<StreamAdditionalInfoCollection>(StreamAdditionalInfo.Deserialize(StreamAdditionalInfo.Serialize(info)));
            Assert.Equal(new byte[] { 1, 2, 3 }, Assert.IsType<SeiAdditionalInfo>(Assert.Single(copy)).SeiPayload);
        }

        [Fact]
        public void RefusesNullPayloadsAndEntries()
        {
            Assert.Throws<ArgumentNullException>(() => new SeiAdditionalInfo(null));
            Assert.Throws<ArgumentNullException>(() => new StreamAdditionalInfoCollection().Add(null));
        }
    }

    internal static class ArrayExtensions
    {
        /// <summary>
        /// Returns a new array holding the first length bytes of data; Array.Copy throws if length
        /// exceeds the length of data.
        /// </summary>
        public static byte[] FirstBytes(this byte[] data, int length)
        {
            var copy = new byte[length];
            Array.Copy(data, copy, length);
            return copy;
        }
    }
}
