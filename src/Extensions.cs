namespace Lantedor.Media.Common
{
    /// <summary>
    /// Extensions on Decision types.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// True when this decoder is incompatible with media file,
        /// false otherwise.
        /// </summary>
        public static bool IsIncompatible(this DecoderAllocationDecision decision)
        {
            // Only Incompatible returns true. No other decision value is treated as incompatible.
            return decision == DecoderAllocationDecision.Incompatible;
        }
    }
}
