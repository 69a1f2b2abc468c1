/*
 * A bitmap-renderable frame with extended binary serialization that also hands out its decoded
 * frame data.
 */
using Lantedor.Memory;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Not serializable.
    /// </summary>
    public interface IStandAloneFrame : IBitmapRenderable, IExtendedBinarySerializable
    {
        IDecodedFrameData GetInternalFrameData();
    }
}
