namespace Lantedor.Media.Common
{
    /// <summary>
    /// Marker for what an analysis of a stream's payload found; each codec family adds its own
    /// members.
    /// </summary>
    public interface IPayloadAnalysis
    {
    }
}
