using System.Drawing;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// extension for Size Getter
    /// </summary>
    public static class ResolutionExtensions
    {
        /// <summary>
        /// Convert resolution in Size
        /// </summary>
        /// <param name="res"><see cref="Resolution"/></param>
        /// <returns><see cref="Size"/> equal to the <see cref="Resolution"/></returns>
        public static Size ToDrawingSize(this in Resolution res)
        {
            // Both sizes hold whole pixels, so this conversion keeps the values exactly.
            return new Size(res.Width, res.Height);
        }

        /// <summary>
        /// Convert resolution in Size
        /// </summary>
        /// <param name="res"><see cref="Resolution"/></param>
        /// <returns><see cref="Size"/> equal to the <see cref="Resolution"/></returns>
        public static System.Windows.Size ToWindowsSize(this in Resolution res)
        {
            // Pixel counts become device-independent units without any scaling for display DPI.
            return new System.Windows.Size(res.Width, res.Height);
        }

        /// <summary>
        /// Converts a System.Drawing.Size into a Resolution
        /// </summary>
        /// <param name="size">The size to convert</param>
        /// <returns>The Resolution matching this size</returns>
        public static Resolution ToResolution(this Size size)
        {
            return new Resolution(size.Width, size.Height);
        }

        /// <summary>
        /// Converts a System.Windows.Size into a Resolution
        /// </summary>
        /// <param name="size">The size to convert</param>
        /// <returns>The Resolution matching this size</returns>
        public static Resolution ToResolution(this System.Windows.Size size)
        {
            // Fractional sizes are truncated toward zero, and negative sizes fail the Resolution
            // guard.
            return new Resolution((int)size.Width, (int)size.Height);
        }
    }
}
