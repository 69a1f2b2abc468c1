/*
 * Disposable wrapper exposing a SharpDX Direct3D 9Ex device and its native pointer.
 */
using System;

using SharpDX.Direct3D9;

namespace Lantedor.Media.Common
{
    public interface ID3DDevice : IDisposable
    {
        DeviceEx NativeDevice { get; }
        IntPtr GetNativePointer();
    }
}
