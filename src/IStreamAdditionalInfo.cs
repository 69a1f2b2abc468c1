namespace Lantedor.Media.Common
{
    /// <summary>
    /// Not serializable.
    /// </summary>
    [NetExport]
    public interface IStreamAdditionalInfo
    {
        /// <summary>
        /// Kind tells which StreamAdditionalInfoKind variant this info carries.
        /// </summary>
        StreamAdditionalInfoKind Kind { get; }
    }
}
