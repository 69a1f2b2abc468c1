using System;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Describes a codec that is supported in this software
    /// </summary>
    [DataContract]
    public class SupportedCodec : IEquatable<SupportedCodec>
    {
        /// <summary>
        /// Kind of encoding
        /// </summary>
        [DataMember]
        public EncodingType EncodingType { get; private set; }

        /// <summary>
        /// Encoding parameters
        /// </summary>
        [DataMember]
        public IEncoderParameters EncoderParameters { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SupportedCodec(EncodingType encodingType, IEncoderParameters encoderParam)
        {
            // Null parameters are rejected, so EncoderParameters can be dereferenced without
            // checks.
            Guard.ArgumentNotNull(encoderParam, nameof(encoderParam));
            EncodingType = encodingType;
            EncoderParameters = encoderParam;
        }

        /// <summary>
        /// A constant that defines the absence of supported codec
        /// </summary>
        public static readonly SupportedCodec None = new SupportedCodec(EncodingType.None, NoEncoderParameters.Instance);

        /// <summary>
        /// Describes the content of this instance as a string
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} ({1})", EncodingType, EncoderParameters);
        }

        /// <summary>
        /// Checks if this supported codec instance supports the provided encoding format
        /// </summary>
        /// <param name="encodingFormatInfo">encoding format of the media</param>
        /// <returns>True if the format is supported</returns>
        public bool Supports(EncodingFormatInfo encodingFormatInfo)
        {
            if (encodingFormatInfo.EncodingType != EncodingType)
            {
                return false;
            }

            // A zero resolution means no size limit, so any payload size is accepted.
            if (EncoderParameters.Resolution != Resolution.Zero)
            {
                var payload = encodingFormatInfo.PayloadAnalysis as IVideoPayloadAnalysis;
                // A payload that is not video is accepted on the encoding type alone.
                if (payload != null)
                {
                    // With a size limit, an unknown payload size counts as unsupported.
                    if (payload.Resolution == Resolution.Zero ||
                        (EncoderParameters.Resolution.Width < payload.Resolution.Width
                        || EncoderParameters.Resolution.Height < payload.Resolution.Height))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Computes the size of video that needs to be provided to the encoder to produce 
        /// the correct output resolution. Caller is responsible for masking the output
        /// </summary>
        /// <param name="inputResolution"></param>
        /// <returns></returns>
        public Resolution GetOutputResolution(Resolution inputResolution)
        {
            var scaling = inputResolution;

            // If the max resolution is not zero, it indicates the codec can resize
            if (EncoderParameters.Resolution != Resolution.Zero)
            {
                // Only caps the size; smaller inputs keep their own resolution as the target.
                scaling = (inputResolution.Width > EncoderParameters.Resolution.Width ||
                          inputResolution.Height > EncoderParameters.Resolution.Height)
                    ? EncoderParameters.Resolution
                    : scaling;
            }

            // Always snaps to multiples of 16 and then to even sizes, so 1920x1080 gives
            // 1920x1088.
            return inputResolution.Downscale(scaling, true, 16);
        }

        /// <summary>
        /// Determines whether the specified <paramref name="other" /> is equal to the current <see cref="SupportedCodec" />.
        /// </summary>
        /// <param name="other">The <see cref="SupportedCodec" /> to compare.</param>
        /// <returns><see langword="true" /> if other object is equal to this instance; otherwise, <see langword="false" />.</returns>
        public bool Equals(SupportedCodec other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Same test as the object overload; GetHashCode combines the same two values.
            return EncodingType == other.EncodingType && Equals(EncoderParameters, other.EncoderParameters);
        }

        /// <summary>
        /// Determines whether the specified <paramref name="obj" /> is equal to the current <see cref="SupportedCodec" />.
        /// </summary>
        /// <param name="obj">The <see cref="SupportedCodec" /> to compare.</param>
        /// <returns><see langword="true" /> if other object is equal to this instance; otherwise, <see langword="false" />.</returns>
        public override bool Equals(object obj)
        {
            return obj is SupportedCodec item && EncodingType == item.EncodingType && Equals(EncoderParameters, item.EncoderParameters);
        }

        /// <summary>
        /// Returns the hash code for this instance with no allocation
        /// </summary>
        public override int GetHashCode()
        {
            return (int)EncodingType * 397 ^ (EncoderParameters != null ? EncoderParameters.GetHashCode() : 0);
        }
    }
}
