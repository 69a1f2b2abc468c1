using System.Drawing;

using Lantedor.Memory;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Represents a basic video frame or image.
    /// </summary>
    public interface IViewableFrame : ISinkData, IReferencableData
    {
        Size Size { get; }
        /// <summary>
        /// Size and ViewableSize can differ, and CropDimension is settable here.
        /// </summary>
        Size ViewableSize { get; }

        CropDimension CropDimension { get; set; }
        bool IsFrameHidden { get; }
    }
}
