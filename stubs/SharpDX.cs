// Plain stand-in for SharpDX's Direct3D 9Ex device: no Direct3D is on this machine, and the
// package is not served here. It only lets the library's device interface compile.
namespace SharpDX.Direct3D9
{
    public class DeviceEx
    {
    }
}
