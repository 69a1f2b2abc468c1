using System;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Representation of a Pixel aspect ratio.
    /// </summary>
    [DataContract]
    public readonly struct PixelAspectRatio : IEquatable<PixelAspectRatio>
    {
        /// <summary>
        /// PixelAspectRatio representation that indicate the ratio is unknown.
        /// This means that we do not know what the pixel ratio of this frame is,
        /// or that the pixel ratio of this frame is not to be taken into account when presenting the frame.
        /// </summary>
        public static readonly PixelAspectRatio Unknown;

        /// <summary>
        /// PixelAspectRatio representation that define 1:1 or perfect square pixel.
        /// </summary>
        public static readonly PixelAspectRatio Square = new PixelAspectRatio(1, 1);

        /// <summary>
        /// Numerator.
        /// </summary>
        [DataMember]
        public int Numerator { get; }

        /// <summary>
        /// Denominator.
        /// </summary>
        [DataMember]
        public int Denominator { get; }

        /// <summary>
        /// Value computed from <see cref="Numerator"/> and <see cref="Denominator"/>.
        /// </summary>
        [DataMember]
        public double Value { get; }

        /// <summary>
        /// Constructs a <see cref="PixelAspectRatio"/> from a numerator and a denominator that represent an aspect ratio,
        /// like 16:9 aspect ratio.
        /// </summary>
        public PixelAspectRatio(int numerator, int denominator)
        {
            // Euclid's algorithm on two positive values, larger first. Example: Gcd(1080, 1920)
            // takes a=1920, b=1080, then r=840, 240, 120, 0 and returns 120.
            static int Gcd(int int1, int int2)
            {
                var a = Math.Max(int1, int2);
                var b = Math.Min(int1, int2);
                while (b != 0)
                {
                    var r = a % b;
                    if (r == 0)
                    {
                        return b;
                    }

                    a = b;
                    b = r;
                }

                // Division by 1 is valid.
                return 1;
            }

            // Zero or negative parts are rejected, so every constructed ratio has both parts at
            // least 1. Unknown is the default struct, with both parts and Value at zero, and it
            // cannot be built through this constructor.
            if (numerator <= 0 || denominator <= 0)
            {
                throw new ArgumentException($"Pixel aspect ratio {numerator}:{denominator} is invalid");
            }

            // The ratio is reduced, so 32:18 and 16:9 store the same parts and compare equal.
            var gcd = Gcd(numerator, denominator);
            Numerator = numerator / gcd;
            Denominator = denominator / gcd;
            Value = (double)Numerator / Denominator;
        }

        /// <summary>
        /// Compute pixel aspect represent from a frameSize (resolution) and an image aspect ratio.
        /// </summary>
        public static PixelAspectRatio FromImageAspectRatio(in Resolution frameSize, int numerator, int denominator)
        {
            // The image ratio is multiplied across the frame size. Example: 720x576 shown as 4:3
            // gives 4*576 : 3*720 = 2304:2160, which reduces to 16:15. The products can overflow
            // int for large inputs.
            return new PixelAspectRatio(numerator * frameSize.Height, denominator * frameSize.Width);
        }

        /// <summary>
        /// Apply aspect ratio and return correct dimensions.
        /// </summary>
        public Resolution Apply(in Resolution frameSize)
        {
            // Square pixels leave the size unchanged. Unknown also matches here, because both of
            // its parts are zero.
            if (Numerator == Denominator)
            {
                return frameSize;
            }

            // The image is only ever enlarged, never shrunk: wide pixels stretch the width and
            // tall pixels stretch the height. Example: 720x576 at 16:15 gives a width of 768. The
            // fractional part is truncated.
            if (Numerator > Denominator)
            {
                var width = (int)(frameSize.Width * Numerator / (double)Denominator);
                return new Resolution(width, frameSize.Height);
            }
            else
            {
                var height = (int)(frameSize.Height * Denominator / (double)Numerator);
                return new Resolution(frameSize.Width, height);
            }
        }

        /// <inheritdoc/>
        public bool Equals(PixelAspectRatio other)
        {
            return Numerator == other.Numerator && Denominator == other.Denominator;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is PixelAspectRatio other && Equals(other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return (Numerator, Denominator).GetHashCode();
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"{Numerator}:{Denominator} (~{Value:F4})";
        }
    }
}
