/*
 * SerializeTo fills a bounded buffer and reports an extended size; SerializeExtendedBufferTo
 * writes into a separate extended buffer.
 */
using System;

namespace Lantedor.Media.Common
{
    public interface IExtendedBinarySerializable
    {
        int SerializeTo(IntPtr buffer, int maxLength, out int extendedSize);
        void SerializeExtendedBufferTo(IntPtr extendedBuffer, int extendedBufferLength);
    }
}
