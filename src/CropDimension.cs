using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Represents a dimension that can be used to crop an image.
    /// </summary>
    [DataContract]
    public readonly struct CropDimension : IEquatable<CropDimension>
    {
        /// <summary>
        /// Empty crop dimension.
        /// </summary>
        public static readonly CropDimension Empty = default;

        /// <summary>
        /// Crop on the left.
        /// </summary>
        [DataMember]
        public int Left { get; }

        /// <summary>
        /// Crop on the top.
        /// </summary>
        [DataMember]
        public int Top { get; }

        /// <summary>
        /// Crop on the right.
        /// </summary>
        [DataMember]
        public int Right { get; }

        /// <summary>
        /// Crop on the bottom.
        /// </summary>
        [DataMember]
        public int Bottom { get; }

        /// <summary>
        /// Initialize a <see cref="CropDimension"/>.
        /// </summary>
        public CropDimension(int left, int top, int right, int bottom)
        {
            // The values are stored as given, with no check for negative values or for crops
            // larger than the image.
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// To string.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Crop(Left={0} Top={1} Right={2} Bot={3})", Left, Top, Right, Bottom);
        }

        #region Equality

        /// <inheritdoc/>
        public bool Equals(CropDimension other)
        {
            return
                Left == other.Left &&
                Top == other.Top &&
                Right == other.Right &&
                Bottom == other.Bottom;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return
                obj is CropDimension other &&
                Equals(other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return (Left, Top, Right, Bottom).GetHashCode();
        }

        /// <summary>
        /// == operator
        /// </summary>
        public static bool operator ==(CropDimension a, CropDimension b)
        {
            return a.Equals(b);
        }

        /// <summary>
        /// != operator
        /// </summary>
        public static bool operator !=(CropDimension a, CropDimension b)
        {
            return !(a == b);
        }

        #endregion
        #region Helpers methods

        /// <summary>
        /// Crops a size.
        /// </summary>
        public Size Crop(Size size)
        {
            // The result can be zero or negative when the crop exceeds the size. Example:
            // 1920x1080 with 8 cropped on every side gives 1904x1064.
            return new Size(
                size.Width - Left - Right,
                size.Height - Bottom - Top);
        }

        /// <summary>
        /// Crops a resolution.
        /// </summary>
        public Resolution Crop(in Resolution resolution)
        {
            return new Resolution(
                resolution.Width - Left - Right,
                resolution.Height - Bottom - Top);
        }

        /// <summary>
        /// Computes target cropped rectangle of an image.
        /// </summary>
        public Rectangle ComputeRectangle(int width, int height)
        {
            // The rectangle starts at the left and top offsets and keeps the remaining area.
            // Example: 640x480 with Left=10, Top=5, Right=10, Bottom=5 gives (10,5,620,470).
            return new Rectangle(
                Left,
                Top,
                width - Left - Right,
                height - Top - Bottom);
        }

        /// <summary>
        /// Returns a new <see cref="CropDimension"/> with odd coordinates round-up to nearest even coordinate.
        /// </summary>
        public CropDimension MakeCropEven()
        {
            var t = Top;
            var b = Bottom;
            var l = Left;
            var r = Right;

            // Adding the low bit rounds odd values up and leaves even values unchanged, for
            // example 3 becomes 4 and 4 stays 4. Each side only grows, so the cropped area can
            // only shrink.
            t += t & 1;
            b += b & 1;
            l += l & 1;
            r += r & 1;

            return new CropDimension(l, t, r, b);
        }

        #endregion
    }
}
