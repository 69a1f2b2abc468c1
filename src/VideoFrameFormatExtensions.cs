using System;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Defines common operation on <see cref="VideoFrameFormat"/>
    /// </summary>
    public static class VideoFrameFormatExtensions
    {
        /// <summary>
        /// Returns true if a format is in the RGB family
        /// </summary>
        public static bool IsRgb(this VideoFrameFormat format)
        {
            switch (format)
            {
                // Only these two formats count as RGB; every other defined format is treated as
                // YUV.
                case VideoFrameFormat.Bgr24: return true;
                case VideoFrameFormat.Bgra: return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the number of bytes per pixel
        /// </summary>
        public static int RGBBytesPerPixel(this VideoFrameFormat format)
        {
            switch (format)
            {
                case VideoFrameFormat.Bgra: return 4;
                case VideoFrameFormat.Bgr24: return 3;
            }

            // Callers should check IsRgb first.
            throw new InvalidOperationException($"Only valid on RGB type. {format}");
        }

        /// <summary>
        /// Returns true if a format is in the YUV family
        /// </summary>
        public static bool IsYuv(this VideoFrameFormat format)
        {
            // None is neither RGB nor YUV.
            return format != VideoFrameFormat.None && !IsRgb(format);
        }
    }
}
