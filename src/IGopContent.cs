/*
 * Timed, referencable data that reports whether it is a key frame.
 */
using Lantedor.Memory;

namespace Lantedor.Media.Common
{
    public interface IGopContent : ITimedData, IReferencableData
    {
        bool IsKeyFrame { get; }
    }
}
