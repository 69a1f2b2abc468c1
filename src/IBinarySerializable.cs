/*
 * SerializeTo receives a native buffer pointer and a maximum length, and returns an int.
 */
using System;

namespace Lantedor.Media.Common
{
    public interface IBinarySerializable
    {
        int SerializeTo(IntPtr buffer, int maxLength);
    }
}
