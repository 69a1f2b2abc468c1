/*
 * Disposable decoded-frame bytes with their dimensions, Y and UV strides, U and V offsets, and
 * pixel format.
 */
using System;
using System.Drawing;

namespace Lantedor.Media.Common
{
    public interface IDecodedFrameData : IDisposable
    {
        byte[] InternalData { get; }
        Size Dimensions { get; }
        int StrideY { get; }
        int StrideUv { get; }
        int UOffset { get; }
        int VOffset { get; }
        VideoFrameFormat Format { get; }
    }
}
