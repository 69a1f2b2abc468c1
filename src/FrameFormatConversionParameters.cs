using System;
using System.Collections.Generic;

namespace Lantedor.Media.Common
{
    /// <summary> Contains parameters used to create a VideoFrame with a new format. </summary>
    public class FrameFormatConversionParameters
    {
        /// <param name="videoFrame"> The old frame being copied. </param>
        /// <param name="sourceEncoding"> Encoding type. </param>
        /// <param name="targetFormat"> The output VideoFramFormat of the conversion. </param>
        /// <param name="targetResolution"> The output Resolution of the conversion. </param>
        /// <param name="targetEncoding"> The encoding to use. </param>
        public FrameFormatConversionParameters(
            IStandAloneFrame videoFrame,
            EncodingType sourceEncoding,
            VideoFrameFormat targetFormat,
            Resolution targetResolution,
            EncodingType targetEncoding)
        {
            // The source layout comes from the frame's own decoded data, so its real strides and
            // offsets are used and only missing values are computed. The internal frame data is
            // disposed as soon as the layout has been read.
            List<Tuple<int, int>> sourcePlanes;
            using (var internalFrameData = videoFrame.GetInternalFrameData())
            {
                sourcePlanes = GetPlanes(internalFrameData, out int sourceDataSize);
                Source = new FrameScaleInfo(sourceEncoding, videoFrame.Format, videoFrame.Size.ToResolution(), sourcePlanes, sourceDataSize);
            }

            // The target has no buffer yet, so its whole layout is computed from the format and
            // resolution, using default aligned strides.
            var targetPlanes = GetPlanes(
                targetFormat,
                targetResolution,
                out int targetDataSize);
            Target = new FrameScaleInfo(targetEncoding, targetFormat, targetResolution, targetPlanes, targetDataSize);
        }

        public FrameScaleInfo Source { get; }
        public FrameScaleInfo Target { get; }

        /// <inheritdoc />
        public override string ToString()
        {
            // Each FrameScaleInfo ends its own output with a line break, so Source and Target come
            // out as separate blocks.
            return $"Source:\r\n{Source}\r\nTarget:\r\n{Target}";
        }

        /// <summary>
        /// Provide information regarding the expected data layout in a frame buffer given a frame format.
        /// Note that only the total data size is needed for planar formats when doing the actual copy
        /// come from the ISourceData interface should be used instead of the computed stride and data size.
        /// </summary>
        /// <param name="format"> Video format. </param>
        /// <param name="resolution"> Frame resolution. </param>
        /// <param name="expectedDataSize"> The expected size of the data buffer. </param>
        /// <param name="yStride"> Y plane stride. </param>
        /// <param name="uvStride"> U/V plane stride. </param>
        /// <param name="uOffset"> U plane offset, if different than yStride*Height. </param>
        /// <param name="vOffset"> V plane offset, if different than yStride*Height + uvStride*Height, only used in yuv422p. </param>
        private static List<Tuple<int, int>> GetPlanes(
            VideoFrameFormat format,
            Resolution resolution,
            out int expectedDataSize,
            int? yStride = null,
            int? uvStride = null,
            int? uOffset = null,
            int? vOffset = null)
        {
            // A zero or negative dimension would give a zero or negative stride and data size. It
            // is rejected before any plane is built.
            if (resolution.Width <= 0 || resolution.Height <= 0)
            {
                throw new ArgumentException($"Both Width and Height of the supplied resolution must be greater than 0. {resolution}");
            }

            // Each plane is stored as a Tuple of (byte offset from the buffer start, stride in
            // bytes). The order is Y, then U, then V.
            var planes = new List<Tuple<int, int>>();
            switch (format)
            {
            // Planar 4:2:2: the chroma planes are half width but full height. For 1920x1080,
            // yStride=1920, uvStride=960, uOffset=2073600, vOffset=3110400 and the size is
            // 4147200.
            case VideoFrameFormat.Yuv422:
                // Each layout value is computed only when the caller did not supply it, so values
                // taken from a real decoded buffer win over the defaults.
                if (yStride == null)
                {
                    yStride = Align(resolution.Width);
                }

                if (uvStride == null)
                {
                    uvStride = Align(resolution.Width / 2);
                }

                if (uOffset == null)
                {
                    uOffset = yStride * resolution.Height;
                }

                if (vOffset == null)
                {
                    vOffset = uOffset.Value + (uvStride * resolution.Height);
                }

                planes.Add(Tuple.Create(0, yStride.Value));
                planes.Add(Tuple.Create(uOffset.Value, uvStride.Value));
                planes.Add(Tuple.Create(vOffset.Value, uvStride.Value));
                // The V plane is assumed to be as large as the U plane, which is vOffset -
                // uOffset. The total is therefore vOffset plus that size.
                expectedDataSize = vOffset.Value + (vOffset.Value - uOffset.Value);
                break;

            // Planar 4:2:0: the chroma planes are half width and half height. For 1920x1080,
            // uOffset=2073600, vOffset=2073600+960*540=2592000 and the size is 3110400.
            case VideoFrameFormat.Iyuv:
                if (yStride == null)
                {
                    yStride = Align(resolution.Width);
                }

                if (uvStride == null)
                {
                    uvStride = Align(resolution.Width / 2);
                }

                if (uOffset == null)
                {
                    uOffset = yStride * resolution.Height;
                }

                if (vOffset == null)
                {
                    // The multiplication runs before the division by 2. With an odd height, the
                    // half row is truncated from the product, not from the height.
                    vOffset = uOffset.Value + (uvStride * resolution.Height / 2);
                }

                planes.Add(Tuple.Create(0, yStride.Value));
                planes.Add(Tuple.Create(uOffset.Value, uvStride.Value));
                planes.Add(Tuple.Create(vOffset.Value, uvStride.Value));
                expectedDataSize = vOffset.Value + (vOffset.Value - uOffset.Value);
                break;

            // Packed 4 bytes per pixel, one plane, and no alignment of the default stride.
            case VideoFrameFormat.Bgra:
                if (yStride == null)
                {
                    yStride = resolution.Width * 4;
                }

                planes.Add(Tuple.Create(0, yStride.Value));
                expectedDataSize = resolution.Height * yStride.Value;
                break;

            // Packed 3 bytes per pixel, one plane. The default stride is not aligned to 8, so 1001
            // pixels give 3003 bytes.
            case VideoFrameFormat.Bgr24:
                if (yStride == null)
                {
                    yStride = resolution.Width * 3;
                }

                planes.Add(Tuple.Create(0, yStride.Value));
                expectedDataSize = resolution.Height * yStride.Value;
                break;
            // Semi-planar: the interleaved UV plane shares the Y stride and holds half the rows.
            // Only two planes are listed.
            case VideoFrameFormat.Nv12:
                if (yStride == null)
                {
                    yStride = Align(resolution.Width);
                }

                if (uOffset == null)
                {
                    uOffset = yStride * resolution.Height;
                }

                planes.Add(Tuple.Create(0, yStride.Value));
                planes.Add(Tuple.Create(uOffset.Value, yStride.Value));
                // The total is 1.5 times the Y plane, rounded up to a multiple of 8. For 1920x1080
                // this is Align(3110400)=3110400.
                expectedDataSize = Align(yStride.Value * resolution.Height * 3 / 2);
                break;
            // Any format not listed above cannot be converted and throws.
            default:
                throw new ArgumentOutOfRangeException($"Format not implemented: {format}");
            }

            return planes;
        }

        /// <summary>
        /// Passes the buffer's own strides and offsets. A null value among them falls back to the
        /// computed default for that format.
        /// </summary>
        private static List<Tuple<int, int>> GetPlanes(IDecodedFrameData internalFrameData, out int expectedDataSize)
        {
            return GetPlanes(
                internalFrameData.Format,
                internalFrameData.Dimensions.ToResolution(),
                out expectedDataSize,
                internalFrameData.StrideY,
                internalFrameData.StrideUv,
                internalFrameData.UOffset,
                internalFrameData.VOffset);
        }

        /// <summary>
        /// Rounds up to the next multiple of 8. For example, 13 becomes 16 and 16 stays 16.
        /// </summary>
        private static int Align(int width)
        {
            int overlap = width % 8;
            if (overlap == 0)
                return width;
            else
                return width + 8 - overlap;
        }

        /// <summary>
        /// Contains information needed to generate a frame of a certain data layout.
        /// </summary>
        public class FrameScaleInfo
        {
            /// <summary>
            /// Internal so that instances come only from the layout computation above, which keeps
            /// Planes and RequiredDataLength consistent.
            /// </summary>
            internal FrameScaleInfo(
                EncodingType encodingType,
                VideoFrameFormat format,
                Resolution resolution,
                List<Tuple<int, int>> planes,
                int requiredDataLength)
            {
                Guard.ArgumentNotNull(planes, nameof(planes));

                EncodingType = encodingType;
                Format = format;
                Resolution = resolution;
                Planes = planes;
                RequiredDataLength = requiredDataLength;
            }

            public EncodingType EncodingType { get; }
            public VideoFrameFormat Format { get; }
            public Resolution Resolution { get; }
            public List<Tuple<int, int>> Planes { get; }
            public int RequiredDataLength { get; }

            /// <inheritdoc />
            public override string ToString()
            {
                var builder = new System.Text.StringBuilder($"Format {Format}\r\nResolution {Resolution}\r\nRequiredDataLength {RequiredDataLength}\r\nPlanes:");
                for (int i = 0; i < Planes.Count; ++i)
                {
                    builder.AppendLine($"{i}: {Planes[i].Item1}, {Planes[i].Item2}");
                }

                return builder.ToString();
            }

            /// <summary>
            /// A missing plane comes back as (0, 0), so callers can read three planes even from a
            /// single-plane packed format.
            /// </summary>
            public Tuple<int, int> GetPlaneOrDefault(int idx)
            {
                if (idx < Planes.Count)
                {
                    return Planes[idx];
                }
                else
                {
                    return Tuple.Create(0, 0);
                }
            }
        }
    }
}
