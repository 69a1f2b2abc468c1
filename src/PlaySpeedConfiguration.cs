using Lantedor.Configuration;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Configuration for play speed.
    /// </summary>
    [ConfigurationClass(DefaultName = "mediaPlayer")]
    public class PlaySpeedConfiguration
    {
        private int m_switchToKeyFrameSpeed;
        private int m_keyFrameOnlyTargetFrameRate;

        /// <summary>
        /// Gets the default configuration object for PlaySpeed.
        /// </summary>
        public static PlaySpeedConfiguration Default { get; } = GlobalConfigurationManager.GetConfigurationSection<PlaySpeedConfiguration>("GeneralSettings");

        /// <summary>
        /// Gets or sets the speed before which playback switches to Key Frame only.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 6, Name = "SwitchToKeyFrameSpeed")]
        public int SwitchToKeyFrameSpeed
        {
            get
            {
                return m_switchToKeyFrameSpeed;
            }

            set
            {
                // Clamped to 1..100, e.g. 0 becomes 1 and 150 becomes 100; at 1 every table speed
                // of |1| or more is key-frame-only.
                m_switchToKeyFrameSpeed = value < 1 ? 1 : value > 100 ? 100 : value;
            }
        }

        /// <summary>
        /// Gets or sets the target frame rate at which media is to be played-back.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 3, Name = "KeyFrameOnlyFPS")]
        public int KeyFrameOnlyTargetFrameRate
        {
            get
            {
                return m_keyFrameOnlyTargetFrameRate;
            }

            set
            {
                // Clamped to 1..120 so KeyFrameInterval never divides by zero; e.g. 3 at 6x gives
                // an interval of 2.
                m_keyFrameOnlyTargetFrameRate = value < 1 ? 1 : value > 120 ? 120 : value;
            }
        }
    }
}
