/*
 * Disposable Direct3D surface exposing its size, shared handle and native pointers; it copies to
 * another surface or to a sized buffer.
 */
using System;

namespace Lantedor.Media.Common
{
    public interface ID3DSurface : IDisposable
    {
        int Width { get; }
        int Height { get; }
        IntPtr SharedHandle { get; }
        IntPtr TexturePointer { get; }
        IntPtr SurfacePointer { get; }
        IntPtr CreationDevicePointer { get; }
        void CopyTo(ID3DSurface destination);
        void CopyTo(IntPtr buffer, int size);
    }
}
