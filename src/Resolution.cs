using System;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Width and height of a picture, in pixels
    /// </summary>
    [DataContract]
    public readonly struct Resolution : IEquatable<Resolution>
    {
        #region Fields

        /// <summary>
        /// The empty resolution
        /// </summary>
        public static readonly Resolution Zero;

        /// <summary>
        /// Serialized by field name, so renaming these changes the data contract.
        /// </summary>
        [DataMember] readonly int m_width;
        [DataMember] readonly int m_height;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Width in pixels
        /// </summary>
        public int Width => m_width;

        /// <summary>
        /// Height in pixels
        /// </summary>
        public int Height => m_height;

        /// <summary>
        /// Ratio of the width over the height
        /// </summary>
        public double AspectRatio => (double)Width / Height;

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public Resolution(int width, int height)
        {
            // Zero is allowed and is the empty resolution; a zero height makes AspectRatio
            // infinite or NaN.
            Guard.ArgumentNotNegative(width, nameof(width));
            Guard.ArgumentNotNegative(height, nameof(height));
            m_width = width;
            m_height = height;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Parses a resolution written as <c>WIDTHxHEIGHT</c>
        /// </summary>
        public static Resolution Parse(string resolution)
        {
            Guard.ArgumentNotNullOrEmptyString(resolution, nameof(resolution));
            var parts = resolution.Split('x');
            // Only a lowercase 'x' separates the parts, and int.TryParse accepts surrounding
            // spaces and a sign, so "-4x3" parses and is then rejected by the constructor.
            if (parts.Length != 2 || !int.TryParse(parts[0], out var width) || !int.TryParse(parts[1], out var height))
            {
                throw new ArgumentException($"'{resolution}' is not a valid resolution format", nameof(resolution));
            }

            return new Resolution(width, height);
        }

        /// <summary>
        /// Reduces this resolution to fit within the maximum, keeping the aspect ratio
        /// </summary>
        public Resolution Downscale(in Resolution maximum)
        {
            return Downscale(in maximum, false);
        }

        /// <summary>
        /// Reduces this resolution to fit within the maximum, keeping the aspect ratio
        /// </summary>
        public Resolution Downscale(in Resolution maximum, bool evenNumberOnly)
        {
            return Downscale(in maximum, evenNumberOnly, null);
        }

        /// <summary>
        /// Reduces this resolution to fit within the maximum, keeping the aspect ratio
        /// </summary>
        public Resolution Downscale(in Resolution maximum, bool evenNumberOnly, int? multipleOf)
        {
            var width = Width;
            var height = Height;
            // A maximum with either side zero means no limit, so only the even-number rounding can
            // apply.
            var hasMaximum = maximum.Width != 0 && maximum.Height != 0;

            // A multipleOf forces rescaling even when the picture already fits, so the result is
            // snapped to the multiple.
            if (hasMaximum && (maximum.Height < Height || maximum.Width < Width || multipleOf.HasValue))
            {
                // When this picture is narrower than the maximum, height is the limiting side;
                // otherwise width is.
                if (AspectRatio < maximum.AspectRatio)
                {
                    // Nearest, not lowest, multiple: a maximum height of 1080 with multipleOf 16
                    // gives 1088, which can exceed the maximum.
                    height = multipleOf.HasValue ? NearestMultipleOf(multipleOf.Value, maximum.Height) : maximum.Height;
                    width = (int)Math.Round(height * AspectRatio);
                    if (multipleOf.HasValue)
                    {
                        width = NearestMultipleOf(multipleOf.Value, width);
                    }
                }
                else
                {
                    width = multipleOf.HasValue ? NearestMultipleOf(multipleOf.Value, maximum.Width) : maximum.Width;
                    height = (int)Math.Round(width / AspectRatio);
                    if (multipleOf.HasValue)
                    {
                        height = NearestMultipleOf(multipleOf.Value, height);
                    }
                }
            }

            if (!evenNumberOnly)
            {
                return new Resolution(width, height);
            }

            // Even rounding happens after the multiple snapping, and always rounds down, so 1081
            // becomes 1080.
            return new Resolution(ToEvenNumber(width), ToEvenNumber(height));
        }

        /// <summary>
        /// Enlarges this resolution to cover the minimum, keeping the aspect ratio
        /// </summary>
        public Resolution Upscale(in Resolution minimum)
        {
            return Upscale(in minimum, null);
        }

        /// <summary>
        /// Enlarges this resolution to cover the minimum, keeping the aspect ratio
        /// </summary>
        public Resolution Upscale(in Resolution minimum, int? multipleOf)
        {
            var width = Width;
            var height = Height;

            // A minimum height of zero means only the width is constrained, so the width is scaled
            // up whatever the aspect ratios.
            if (minimum.Width > width && (minimum.Height == 0 || AspectRatio < minimum.AspectRatio))
            {
                // Rounds up, so 1920x1080 covering a 1000 wide minimum with multipleOf 16 gives
                // width 1008 and height 567 rounded up to 576.
                width = multipleOf.HasValue ? HighestMultipleOf(multipleOf.Value, minimum.Width) : minimum.Width;
                height = (int)Math.Round(width / AspectRatio);
                if (multipleOf.HasValue)
                {
                    height = HighestMultipleOf(multipleOf.Value, height);
                }
            }
            else if (minimum.Height > height)
            {
                height = multipleOf.HasValue ? HighestMultipleOf(multipleOf.Value, minimum.Height) : minimum.Height;
                width = (int)Math.Round(height * AspectRatio);
                if (multipleOf.HasValue)
                {
                    width = HighestMultipleOf(multipleOf.Value, width);
                }
            }
            else if (multipleOf.HasValue)
            {
                width = HighestMultipleOf(multipleOf.Value, width);
                height = HighestMultipleOf(multipleOf.Value, height);
            }
            else
            {
                // No constraint and no multiple: returned unchanged.
                return this;
            }

            return new Resolution(width, height);
        }

        /// <summary>
        /// Reduces one dimension so that the resolution has the requested aspect ratio
        /// </summary>
        public Resolution Downscale(double aspectRatio)
        {
            var width = Width;
            var height = Height;

            // The wider side is reduced, so the result never grows: 1920x1080 at 4/3 gives
            // 1440x1080.
            if (AspectRatio >= aspectRatio)
            {
                width = (int)Math.Round(height * aspectRatio);
            }
            else
            {
                height = (int)Math.Round(width / aspectRatio);
            }

            return new Resolution(width, height);
        }

        /// <summary>
        /// Applies the aspect ratio while keeping the changed dimension within its 16 pixels macro block
        /// </summary>
        public Resolution ApplyAspectRatioWithinMacroBlockRange(double aspectRatio)
        {
            // Exact double comparison; ratios computed differently may miss this shortcut and
            // still go through the clipping.
            if (AspectRatio == aspectRatio)
            {
                return new Resolution(Width, Height);
            }

            var width = Width;
            var height = Height;

            if (AspectRatio >= aspectRatio)
            {
                width = (int)Math.Round(Height * aspectRatio);
                // The new width is clamped to the 16-pixel block that holds the old width, so it
                // moves by at most 15 pixels.
                width = ClipWithin16(width, Width);
            }
            else
            {
                height = (int)Math.Round(Width / aspectRatio);
                height = ClipWithin16(height, Height);
            }

            return new Resolution(width, height);
        }

        /// <summary>
        /// Applies a pixel aspect ratio to this resolution
        /// </summary>
        public Resolution Apply(in PixelAspectRatio par)
        {
            return par.Apply(in this);
        }

        /// <summary>
        /// Crops this resolution
        /// </summary>
        public Resolution Crop(in CropDimension cropping)
        {
            return cropping.Crop(in this);
        }

        private int ClipWithin16(int newValue, int previousValue)
        {
            // Lower bound of the block holding previousValue: 1920 gives 1905 to 1920, 1921 gives
            // 1921 to 1936.
            var lower = ((previousValue - 1) & ~15) + 1;
            var upper = lower + 15;

            if (newValue < lower)
            {
                newValue = lower;
            }
            else if (newValue > upper)
            {
                newValue = upper;
            }

            return newValue;
        }

        private static int NearestMultipleOf(int multipleOf, int value)
        {
            // Midpoint rounds away from zero: 1080 / 16 = 67.5 gives 68 * 16 = 1088.
            return (int)Math.Round((double)value / multipleOf, MidpointRounding.AwayFromZero) * multipleOf;
        }

        private static int HighestMultipleOf(int multipleOf, int value)
        {
            return (int)Math.Ceiling((double)value / multipleOf) * multipleOf;
        }

        private static int ToEvenNumber(int number)
        {
            // Clears the lowest bit and also the top sign bits; only meant for the non-negative
            // sizes a Resolution holds.
            return number & 0x0FFFFFFE;
        }

        /// <summary>
        /// Describes the resolution as <c>WIDTHxHEIGHT</c>
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}x{1}", Width, Height);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is Resolution other && Equals(other);
        }

        /// <summary>
        /// Compares 2 resolutions for equality
        /// </summary>
        public static bool operator ==(Resolution a, Resolution b)
        {
            return a.Equals(b);
        }

        /// <summary>
        /// Compares 2 resolutions for inequality
        /// </summary>
        public static bool operator !=(Resolution a, Resolution b)
        {
            return !(a == b);
        }

        /// <inheritdoc />
        public bool Equals(Resolution other)
        {
            return Width == other.Width && Height == other.Height;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // 397 is an odd prime mixing width into the hash so that 640x480 and 480x640 differ.
            return Width * 397 ^ Height;
        }

        #endregion Methods
    }
}
