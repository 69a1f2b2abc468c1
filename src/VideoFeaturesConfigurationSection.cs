using Lantedor.Configuration;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Configuration section for various video features in the application.
    /// Default instance exposed as singleton. Add other members at will with
    /// default values.
    /// </summary>
    [ConfigurationClass(DefaultName = "videoFeatures")]
    public class VideoFeaturesConfigurationSection
    {
        /// <summary>
        /// Gets the default section instance maintained by the application.
        /// </summary>
        public static VideoFeaturesConfigurationSection Default { get; }

        /// <summary>
        /// Allow hardware encoding/decoding
        /// </summary>
        [ConfigurationProperty(Name = "allowHWEncoder", DefaultValue = true)]
        public bool AllowHardwareEncoding { get; set; }

        /// <summary>
        /// Allow hardware rescaling
        /// </summary>
        [ConfigurationProperty(Name = "allowHWRescale", DefaultValue = true)]
        public bool AllowHardwareRescaling { get; set; }

        /// <summary>
        /// Allow different mp4 brand formats such as iPhone mp4 files.
        /// </summary>
        [ConfigurationProperty(Name = "allowExoticMp4", DefaultValue = false)]
        public bool AllowExoticMp4Formats { get; set; }

        /// <summary>
        /// Builds the default configuration section
        /// </summary>
        static VideoFeaturesConfigurationSection()
        {
            // Runs once on first use of the type; a missing section falls back on the declared
            // default values.
            Default = GlobalConfigurationManager.GetConfigurationSection<VideoFeaturesConfigurationSection>("GeneralSettings");
        }
    }
}
