namespace Lantedor.Media.Common
{
    public interface IVideoPayloadAnalysis : IPayloadAnalysis
    {
        /// <summary>
        /// Resolution and reference-frame count come from analysis of the video payload.
        /// </summary>
        Resolution Resolution { get; }
        int NumRefFrames { get; }
    }
}
