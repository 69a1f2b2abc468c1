using System;

using Lantedor.Memory;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Both RenderToBitmap overloads release the frame, so render a frame once and do not use it
    /// afterwards.
    /// </summary>
    public interface IBitmapRenderable : IVideoFrame, IGopMember
    {
        /// <summary>
        /// Render <see cref="IViewableFrame"/> to a specified Bitmap buffer pointer.
        /// This function will release current frame.
        /// </summary>
        /// <param name="bitmapPtr">The pointer to Bitmap buffer to dump luma/chroma data.</param>
        /// <param name="bitmapLength">Buffer Length</param>
        void RenderToBitmap(IntPtr bitmapPtr, int bitmapLength);

        /// <summary>
        /// Render <see cref="IViewableFrame"/> to a specified byte array.
        /// This function will release current frame.
        /// </summary>
        void RenderToBitmap(byte[] buffer);
    }
}
