/*
 * Fills a pooled buffer with an ASCII payload, wraps it in an encoded frame with H.264 format
 * info, a payload analysis and SEI data, then writes that frame into two blocks of unmanaged
 * memory and builds a copy from them through the same pool. The extended block can be allocated
 * only after SerializeTo reports its size, so the two serialize calls must run in this order. A
 * finally block frees both native blocks, and using blocks dispose both frames.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Lantedor.Media.Common;
using Lantedor.Media.Common.Video;
using Lantedor.Memory;

namespace Lantedor.Media.Common.Example
{
    /// <summary>
    /// Writes an encoded frame to native memory and reads it back, then asks the library for an
    /// encoder's output size, the nearest play speed and a legacy pixel aspect ratio.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var pool = new BufferPool();
            var payload = Encoding.ASCII.GetBytes("frame payload of an H.264 key frame");
            var buffer = pool.GetBuffer(payload.Length, "example");
            Array.Copy(payload, buffer.Data, payload.Length);
            // DataSize is set on its own, apart from the copy, because the read-back decodes only
            // DataSize bytes of Buffer.Data and not the whole array.
            buffer.DataSize = payload.Length;
            buffer.FrameTime = new DateTime(2026, 12, 14, 8, 30, 0, DateTimeKind.Utc);

            var analysis = new VideoPayloadAnalysis(new Resolution(1280, 720)) { NumRefFrames = 2, ColorSpace = YuvColorSpace.BT709 };
            var sei = new SeiAdditionalInfo(new byte[] { 0x05, 0x10, 0x20 });
            using (var frame = new EncodedFrame(buffer, true, new EncodingFormatInfo(EncodingType.H264, analysis), sei))
            {
                IntPtr header = Marshal.AllocHGlobal(64);
                // Starts at zero so the finally block can tell whether the extended block was ever
                // allocated, for example when SerializeTo throws.
                IntPtr extended = IntPtr.Zero;
                try
                {
                    // headerSize and extendedSize are the lengths later handed to DeSerializeFrom,
                    // so both must be kept.
                    int headerSize = frame.SerializeTo(header, 64, out int extendedSize);
                    extended = Marshal.AllocHGlobal(extendedSize);
                    frame.SerializeExtendedBufferTo(extended, extendedSize);
                    Console.WriteLine($"Written: {frame} ({headerSize} header bytes, {extendedSize} extended bytes)");

                    using (var copy = EncodedFrame.DeSerializeFrom(header, headerSize, extended, extendedSize, pool))
                    {
                        // Looks up the entry of kind Sei in the copy's additional info. The cast
                        // relies on that entry still being a SeiAdditionalInfo after the round
                        // trip.
                        var copySei = (SeiAdditionalInfo)StreamAdditionalInfo.Get(copy.AdditionalInfo, StreamAdditionalInfoKind.Sei);
                        Console.WriteLine($"Read back: {copy.EncodingInfo} key frame={copy.IsKeyFrame}, " +
                                          $"payload \"{Encoding.ASCII.GetString(copy.Buffer.Data, 0, copy.Buffer.DataSize)}\"");
                        Console.WriteLine($"  analysis: {copy.EncodingInfo.PayloadAnalysis}");
                        Console.WriteLine($"  SEI: {BitConverter.ToString(copySei.SeiPayload)}");
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(header);
                    if (extended != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(extended);
                    }
                }
            }

            var codec = new SupportedCodec(EncodingType.H264, new NoEncoderParameters(new Resolution(1280, 720)));
            foreach (var input in new[] { new Resolution(1920, 1080), new Resolution(640, 480) })
            {
                Console.WriteLine($"Encoder input for {input} with a 1280x720 maximum: {codec.GetOutputResolution(input)}");
            }

            foreach (var speed in new[] { 3.0, -0.3, 250.0 })
            {
                Console.WriteLine($"Nearest play speed to {speed}: {PlaySpeed.NearestValidPlaySpeed(speed)}");
            }

            // The third size is the second with width and height swapped, so the output shows
            // whether orientation changes the ratio that is picked.
            foreach (var size in new[] { new Resolution(704, 480), new Resolution(640, 240), new Resolution(240, 640) })
            {
                var ratio = LegacyVideoDimensionsHelper.GetLegacyAspectRatio(size);
                Console.WriteLine($"Legacy size {size}: pixel aspect ratio {ratio}, shown as {size.Apply(ratio)}");
            }
        }
    }
}
