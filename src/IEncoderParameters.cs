/*
 * Encoder settings contract that exposes only a Resolution.
 */
namespace Lantedor.Media.Common
{
    public interface IEncoderParameters
    {
        Resolution Resolution { get; }
    }
}
