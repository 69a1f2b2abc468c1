/*
 * Maps legacy NTSC/PAL stream dimensions to a pixel aspect ratio. A frame whose width and height
 * form one of the known pairs gets the ratio that makes the image display as 4:3. The same pair
 * rotated to portrait gets 3:4. Any other size keeps square pixels. Two switches test the
 * landscape layout and then the portrait layout against the same constant table.
 */
namespace Lantedor.Media.Common.Video
{
    public static class LegacyVideoDimensionsHelper
    {
        private const int StreamHeightNtsc4Cif = 480;
        private const int StreamHeightNtscCif = 240;
        private const int StreamHeightNtscQcif = 120;
        private const int StreamHeightPal4Cif = 576;
        private const int StreamHeightPalCif = 288;
        private const int StreamHeightPalQcif = 144;
        private const int StreamWidthNtscPal2Cif = 640;
        private const int StreamWidthNtscPal4Cif = 704;
        private const int StreamWidthNtscPalCif = 352;
        private const int StreamWidthNtscPalD1 = 720;
        private const int StreamWidthNtscPalQcif = 176;

        /// <summary>
        /// Gets the legacy aspect ratio.
        /// </summary>
        /// <param name="streamDimensions">The stream dimensions.</param>
        public static PixelAspectRatio GetLegacyAspectRatio(Resolution streamDimensions)
        {
            // Returned unchanged when neither switch matches, e.g. for 1920x1080.
            var pixelAspectRatio = PixelAspectRatio.Square;

            // Landscape pass: the width picks a case and the height must be one of that case's
            // paired heights. For example, 704x480 hits the 704 case and yields a 4:3 image ratio.
            switch (streamDimensions.Width)
            {
                // Only the Qcif heights 120 and 144 pair with width 176.
                case StreamWidthNtscPalQcif:
                    if (streamDimensions.Height == StreamHeightNtscQcif || streamDimensions.Height == StreamHeightPalQcif)
                    {
                        pixelAspectRatio = PixelAspectRatio.FromImageAspectRatio(streamDimensions, 4, 3);
                    }
                    break;

                case StreamWidthNtscPalCif:
                    if (streamDimensions.Height == StreamHeightNtscCif ||
                        streamDimensions.Height == StreamHeightPalCif ||
                        streamDimensions.Height == StreamHeightNtsc4Cif ||
                        streamDimensions.Height == StreamHeightPal4Cif)
                    {
                        pixelAspectRatio = PixelAspectRatio.FromImageAspectRatio(streamDimensions, 4, 3);
                    }
                    break;

                // Width 640 pairs only with height 240.
                case StreamWidthNtscPal2Cif:
                    if (streamDimensions.Height == StreamHeightNtscCif)
                    {
                        pixelAspectRatio = PixelAspectRatio.FromImageAspectRatio(streamDimensions, 4, 3);
                    }
                    break;

                // Both widths accept the same four heights.
                case StreamWidthNtscPal4Cif:
                case StreamWidthNtscPalD1:
                    if (streamDimensions.Height == StreamHeightNtscCif ||
                        streamDimensions.Height == StreamHeightPalCif ||
                        streamDimensions.Height == StreamHeightNtsc4Cif ||
                        streamDimensions.Height == StreamHeightPal4Cif)
                    {
                        pixelAspectRatio = PixelAspectRatio.FromImageAspectRatio(streamDimensions, 4, 3);
                    }
                    break;
            }

            // Portrait pass: the width constants serve as height labels and the height constants
            // as widths, so 480x704 hits the 704 case here and yields 3:4. The width and height
            // constants share no value, so at most one pass assigns a ratio and this pass never
            // overwrites the first.
            switch (streamDimensions.Height)
            {
                case StreamWidthNtscPalQcif:
                    if (streamDimensions.Width == StreamHeightNtscQcif || streamDimensions.Width == StreamHeightPalQcif)
                    {
                        pixelAspectRatio = PixelAspectRatio.FromImageAspectRatio(streamDimensions, 3, 4);
                    }
                    break;

                case StreamWidthNtscPalCif:
                    if (streamDimensions.Width == StreamHeightNtscCif ||
                        streamDimensions.Width == StreamHeightPalCif ||
                        streamDimensions.Width == StreamHeightNtsc4Cif ||
                        streamDimensions.Width == StreamHeightPal4Cif)
                    {
                        pixelAspectRatio = PixelAspectRatio.FromImageAspectRatio(streamDimensions, 3, 4);
                    }
                    break;

                case StreamWidthNtscPal2Cif:
                    if (streamDimensions.Width == StreamHeightNtscCif)
                    {
                        pixelAspectRatio = PixelAspectRatio.FromImageAspectRatio(streamDimensions, 3, 4);
                    }
                    break;

                case StreamWidthNtscPal4Cif:
                case StreamWidthNtscPalD1:
                    if (streamDimensions.Width == StreamHeightNtscCif ||
                        streamDimensions.Width == StreamHeightPalCif ||
                        streamDimensions.Width == StreamHeightNtsc4Cif ||
                        streamDimensions.Width == StreamHeightPal4Cif)
                    {
                        pixelAspectRatio = PixelAspectRatio.FromImageAspectRatio(streamDimensions, 3, 4);
                    }
                    break;
            }

            // Square, or the ratio set by whichever pass matched.
            return pixelAspectRatio;
        }
    }
}
