using System;

using Lantedor.Memory;

namespace Lantedor.Media.Common
{
    [NetExport]
    public interface IEncodedFrame : ISinkData, IExtendedBinarySerializable
    {
        IBuffer Buffer { get; }
        EncodingFormatInfo EncodingInfo { get; }
        IStreamAdditionalInfo AdditionalInfo { get; }

        /// <summary>
        /// Gets or sets group of picture membership of this frame if any.
        /// </summary>
        GopMembership GopMembership { get; set; }

        /// <summary>
        /// Settable here, while IViewableFrame exposes the same flag read-only.
        /// </summary>
        bool IsFrameHidden { get; set; }
    }
}
