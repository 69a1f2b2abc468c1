/*
 * Checks Resolution parsing, Downscale and Upscale with optional snapping to a multiple, and
 * aspect ratio changes limited to a macro block. It also checks cropping and conversions to
 * drawing and Windows sizes. Companion classes cover PixelAspectRatio reduction and application,
 * the legacy sizes that get non-square pixels, and CropDimension arithmetic and equality.
 */
using System;
using System.Drawing;
using Lantedor.Media.Common.Video;
using Xunit;

namespace Lantedor.Media.Common.Tests
{
    public class ResolutionTests
    {
        private static readonly Resolution FullHd = new Resolution(1920, 1080);

        [Fact]
        public void ParsesAndDownscalesKeepingTheAspectRatio()
        {
            Assert.Equal(FullHd, Resolution.Parse("1920x1080"));
            Assert.Equal(new Resolution(1280, 720), FullHd.Downscale(new Resolution(1280, 720)));
            // Fitting 1920 by 1080 into 1001 by 1001 keeps width 1001 and gives height 1001 × 1080
            // / 1920 ≈ 563.06, so 563. With the flag set, the expected result is 1000 by 562.
            Assert.Equal(new Resolution(1001, 563), FullHd.Downscale(new Resolution(1001, 1001)));
            Assert.Equal(new Resolution(1000, 562), FullHd.Downscale(new Resolution(1001, 1001), true));
            // A zero bound leaves the size unchanged.
            Assert.Equal(new Resolution(1920, 1080), FullHd.Downscale(Resolution.Zero));
            Assert.Equal(new Resolution(1440, 1080), FullHd.Downscale(4.0 / 3));
            // A ratio argument trims the longer side: 1080 × 4/3 = 1440 wide, or for a width of
            // 1920, 1920 × 3/4 = 1440 high.
            Assert.Equal(new Resolution(1920, 1440), new Resolution(1920, 2000).Downscale(4.0 / 3));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("1920*1080")]
        [InlineData("1920x")]
        [InlineData("-4x3")]
        public void RefusesWhatIsNotAResolution(string text)
        {
            // ThrowsAny accepts ArgumentException or any subtype, such as the null case's likely
            // ArgumentNullException.
            Assert.ThrowsAny<ArgumentException>(() => Resolution.Parse(text));
        }

        [Fact]
        public void DownscaleSnapsToTheNearestMultiple()
        {
            // The height 1080 / 16 = 67.5 snaps to 68 × 16 = 1088.
            Assert.Equal(new Resolution(1920, 1088), FullHd.Downscale(FullHd, true, 16));
            // 720 by 576 is enlarged to fill the bound. The expected width 1360 equals the snapped
            // height 1088 times 720 / 576 = 1.25, not 1350 snapped by itself (1344).
            Assert.Equal(new Resolution(1360, 1088), new Resolution(720, 576).Downscale(FullHd, false, 16));
            Assert.Equal(new Resolution(1280, 720), new Resolution(3840, 2160).Downscale(new Resolution(1280, 720), false, 16));
        }

        [Fact]
        public void UpscaleCoversTheMinimum()
        {
            var small = new Resolution(640, 360);
            // A zero side in the minimum leaves that side free: width 1280 gives 1280 by 720.
            // Height 1000 gives 1000 × 16/9 ≈ 1777.8, so 1778.
            Assert.Equal(new Resolution(1280, 720), small.Upscale(new Resolution(1280, 0)));
            Assert.Equal(new Resolution(1778, 1000), small.Upscale(new Resolution(0, 1000)));
            // With a multiple of 16, 1000 becomes 1008 and 1008 × 16/9 = 1792. Against a smaller
            // minimum, only the snap acts, moving 360 to 368.
            Assert.Equal(new Resolution(1792, 1008), small.Upscale(new Resolution(0, 1000), 16));
            Assert.Equal(new Resolution(640, 368), small.Upscale(new Resolution(320, 180), 16));
            Assert.Equal(small, small.Upscale(new Resolution(320, 180)));
        }

        [Fact]
        public void AspectRatioChangesStayWithinTheMacroBlock()
        {
            // A full 4:3 change would give width 1440, but the expected width drops by only 15
            // pixels. An unchanged 16:9 ratio keeps the size.
            Assert.Equal(new Resolution(1905, 1080), FullHd.ApplyAspectRatioWithinMacroBlockRange(4.0 / 3));
            Assert.Equal(new Resolution(1920, 1080), FullHd.ApplyAspectRatioWithinMacroBlockRange(16.0 / 9));
            Assert.Equal(new Resolution(1080, 1905), new Resolution(1080, 1920).ApplyAspectRatioWithinMacroBlockRange(1.0));
        }

        [Fact]
        public void CropsAppliesAndConvertsToSizes()
        {
            Assert.Equal(new Resolution(1904, 1064), FullHd.Crop(new CropDimension(8, 8, 8, 8)));
            // 720 × 16/15 = 768; the height is kept.
            Assert.Equal(new Resolution(768, 576), new Resolution(720, 576).Apply(new PixelAspectRatio(16, 15)));
            Assert.Equal(new Size(1920, 1080), FullHd.ToDrawingSize());
            Assert.Equal(FullHd, new Size(1920, 1080).ToResolution());
            Assert.Equal(new System.Windows.Size(1920, 1080), FullHd.ToWindowsSize());
            // 100.7 by 50.2 becomes 100 by 50, so fractions are truncated, not rounded.
            Assert.Equal(new Resolution(100, 50), new System.Windows.Size(100.7, 50.2).ToResolution());
            Assert.Throws<ArgumentOutOfRangeException>(() => new Size(-1, 5).ToResolution());
        }
    }

    public class PixelAspectRatioTests
    {
        [Fact]
        public void ReducesAndStretchesThePicture()
        {
            // Ratios are reduced, so 32:18 equals 16:9.
            Assert.Equal(new PixelAspectRatio(16, 9), new PixelAspectRatio(32, 18));
            // (4 × 576) / (3 × 720) = 2304 / 2160 reduces to 16:15.
            Assert.Equal(new PixelAspectRatio(16, 15), PixelAspectRatio.FromImageAspectRatio(new Resolution(720, 576), 4, 3));
            // A 1:2 ratio keeps the width and doubles the height. Square and Unknown both leave
            // the size as it is.
            Assert.Equal(new Resolution(640, 480), new PixelAspectRatio(1, 2).Apply(new Resolution(640, 240)));
            Assert.Equal(new Resolution(640, 240), PixelAspectRatio.Square.Apply(new Resolution(640, 240)));
            Assert.Equal(new Resolution(640, 240), PixelAspectRatio.Unknown.Apply(new Resolution(640, 240)));
        }

        [Theory]
        [InlineData(0, 1)]
        [InlineData(1, 0)]
        [InlineData(-4, 3)]
        public void RefusesRatiosThatAreNotPositive(int numerator, int denominator)
        {
            Assert.Throws<ArgumentException>(() => new PixelAspectRatio(numerator, denominator));
        }

        [Theory]
        [InlineData(704, 480, 10, 11)]
        [InlineData(352, 288, 12, 11)]
        [InlineData(176, 144, 12, 11)]
        [InlineData(640, 240, 1, 2)]
        [InlineData(240, 640, 2, 1)]
        [InlineData(480, 704, 11, 10)]
        [InlineData(1920, 1080, 1, 1)]
        [InlineData(640, 480, 1, 1)]
        public void GivesLegacySizesTheirPictureShape(int width, int height, int numerator, int denominator)
        {
            // Only the listed legacy sizes get non-square pixels. Transposing a size inverts its
            // ratio, and other sizes map to 1:1.
            Assert.Equal(new PixelAspectRatio(numerator, denominator),
                LegacyVideoDimensionsHelper.GetLegacyAspectRatio(new Resolution(width, height)));
        }
    }

    public class CropDimensionTests
    {
        [Fact]
        public void CropsSizesAndRectangles()
        {
            var crop = new CropDimension(10, 5, 10, 5);
            // Cropping 10 and 5 from opposite sides gives 640 - 20 by 480 - 10. The rectangle
            // starts at the first two offsets.
            Assert.Equal(new Size(620, 470), crop.Crop(new Size(640, 480)));
            Assert.Equal(new Rectangle(10, 5, 620, 470), crop.ComputeRectangle(640, 480));
            // Odd values move up to the next even number, 3 to 4 and 5 to 6, while even ones stay.
            Assert.Equal(new CropDimension(4, 4, 6, 0), new CropDimension(3, 4, 5, 0).MakeCropEven());
        }

        [Fact]
        public void ComparesByAllFourSides()
        {
            Assert.True(new CropDimension(1, 2, 3, 4) == new CropDimension(1, 2, 3, 4));
            Assert.True(new CropDimension(1, 2, 3, 4) != new CropDimension(1, 2, 3, 5));
            // The same four values in another order are not equal, so each side is compared in its
            // position.
            Assert.False(new CropDimension(1, 2, 3, 4).Equals((object)new CropDimension(4, 3, 2, 1)));
            Assert.Equal(CropDimension.Empty, new CropDimension(0, 0, 0, 0));
        }
    }
}
