/*
 * Exposes the MP4 codec and transformation lists: video encodings come from a fixed H264, Mpeg4
 * and Hevc list, extended with Mjpeg when the video features configuration allows exotic formats;
 * audio is AAC only and the only handled transformation is Mirror.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Utility class to access Mp4 related information
    /// </summary>
    public static class Mp4Formats
    {
        public static IReadOnlyCollection<SupportedCodec> SupportedVideoEncodings
        {
            get
            {
                // The flag is read on each get, and while it is set each call returns a new list
                // with Mjpeg after the three defaults.
                if (VideoFeaturesConfigurationSection.Default.AllowExoticMp4Formats)
                {
                    var codecList = new List<SupportedCodec>(s_defaultSupportedCodecs)
                    {
                        new SupportedCodec(EncodingType.Mjpeg, NoEncoderParameters.Instance)
                    };
                    return codecList;
                }

                return s_defaultSupportedCodecs;
            }
        }

        /// <summary>
        /// Static field initializer, so it is set before the property above can read it.
        /// </summary>
        private static readonly IReadOnlyCollection<SupportedCodec> s_defaultSupportedCodecs = new List<SupportedCodec>()
        {
            new SupportedCodec(EncodingType.H264, NoEncoderParameters.Instance),
            new SupportedCodec(EncodingType.Mpeg4, NoEncoderParameters.Instance),
            new SupportedCodec(EncodingType.Hevc, NoEncoderParameters.Instance)
        };

        public static readonly IReadOnlyCollection<RenderingTransformation> HandledTransformations = new ReadOnlyCollection<RenderingTransformation>(new List<RenderingTransformation>()
            {
                RenderingTransformation.Mirror
            });

        public static readonly IReadOnlyCollection<SupportedCodec> SupportedAudioEncodings = new ReadOnlyCollection<SupportedCodec>(new List<SupportedCodec>()
        {
            new SupportedCodec(EncodingType.Aac, NoEncoderParameters.Instance)
        });
    }
}
