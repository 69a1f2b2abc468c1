/*
 * Marks data that carries a settable Generation value.
 */
namespace Lantedor.Media.Common
{
    public interface IGenerationData
    {
        Generation Generation { get; set; }
    }
}
