using System;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Helper methodss for decoder types.
    /// </summary>
    public static class DecoderTypeExtensions
    {
        /// <summary>
        /// Returns true if the decoder has a hardware acceleration.
        /// </summary>
        public static bool IsHardwareAccelerated(this DecoderType decoderType)
        {
            return decoderType == DecoderType.Nvidia || decoderType == DecoderType.QuickSync;
        }

        /// <summary>
        /// Returns true if the decoder handles digital zoom inside its implementation.
        /// </summary>
        public static bool HandlesDigitalZoom(this DecoderType decoderType)
        {
            // This must stay consistent with DecodingModeChangeEventArgs, which fills
            // HandlesDigitalZoom from this method.
            return decoderType == DecoderType.AmpleyeJpeg2000;
        }

        /// <summary>
        /// Returns the total number of decoders without including None and All
        /// </summary>
        public static int NumberOfDistinctDecoders()
        {
            // Assumes None and All are both members of DecoderType. This counts declared names, so
            // aliased values would be counted twice.
            return Enum.GetValues(typeof(DecoderType)).Length - 2;
        }
    }
}
