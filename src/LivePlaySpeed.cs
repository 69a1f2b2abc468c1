/*
 * A speed of 1 that reports IsLive, so it never equals Normal; stepping up stays live, stepping
 * down goes to ReverseDefault.
 */
using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Represents the live playback speed.
    /// </summary>
    [DataContract]
    public class LivePlaySpeed : PlaySpeed
    {
        public override bool IsLive => true;

        internal LivePlaySpeed()
            : base(1)
        {
        }

        public override PlaySpeed NextPlaySpeed => PlaySpeed.Live;

        public override PlaySpeed PreviousPlaySpeed => PlaySpeed.ReverseDefault;
    }
}
