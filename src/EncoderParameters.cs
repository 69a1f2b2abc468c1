/*
 * Holds encoder settings as immutable values that serialize by data contract and compare by value.
 * It also holds a placeholder that carries only a resolution, an exception that records an
 * unsupported encoding, and a pairing of an encoding with its payload analysis. EncoderParameters
 * has private setters, so changed settings come from With. The EncodingType extensions classify
 * values by their place in the enum: video and audio are contiguous ranges, and metadata is
 * whatever remains. MP4 support is looked up in the Mp4Formats lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Utilities;

namespace Lantedor.Media.Common
{
  //--------------------------------------------------------------------------------------
  //	@class  EncoderParameters
  //	@brief  Encoding parameters, which combines them in one place
  //	        so that we can add a new parameter (like the GOP) and still have
  //	        backward compatibility.
  //--------------------------------------------------------------------------------------
  [DataContract]
  public class EncoderParameters : IEncoderParameters, IEquatable<EncoderParameters>
  {
    public const int DefaultImageQuality = -1;

    [DataMember]
    public int Bitrate { get; private set; }

    [DataMember]
    public bool ConstantBitrate { get; private set; }

    [DataMember]
    public int GopSize { get; private set; }

    [DataMember]
    public Resolution Resolution { get; private set; }

    [DataMember]
    public int ImageQuality { get; private set; }

    [DataMember]
    public int TargetFrameRate { get; private set; }

    /// <summary>
    /// targetFrameRate defaults to 30 when omitted, and the values are stored as given without
    /// range checks.
    /// </summary>
    public EncoderParameters(int bitrate, bool isConstantBitRate, int gopsize, Resolution resolution, int imageQuality,
      int targetFrameRate = 30)
    {
      Bitrate = bitrate;
      ConstantBitrate = isConstantBitRate;
      GopSize = gopsize;
      Resolution = resolution;
      ImageQuality = imageQuality;
      TargetFrameRate = targetFrameRate;
    }

    /// <summary>
    /// Only the resolution changes. Every other member is copied into a new instance, and the
    /// receiver is left untouched.
    /// </summary>
    public EncoderParameters With(Resolution newResolution) => new EncoderParameters(Bitrate, ConstantBitrate, GopSize,
      newResolution, ImageQuality, TargetFrameRate);

    /// <summary>
    /// A null argument gives false and the same reference gives true. Anything else must pass the
    /// type test before the typed overload compares member by member.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj is null)
        return false;
      if (ReferenceEquals(this, obj))
        return true;
      return (obj is EncoderParameters o) && Equals(o);
    }

    /// <summary>
    /// All six serialized members must match, and Resolution is compared with its == operator.
    /// </summary>
    public bool Equals(EncoderParameters other)
    {
      if (other is null)
        return false;
      return Bitrate == other.Bitrate && ConstantBitrate == other.ConstantBitrate && GopSize == other.GopSize
             && Resolution == other.Resolution && ImageQuality == other.ImageQuality
             && TargetFrameRate == other.TargetFrameRate;
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // Each member is folded in by multiplying the running value by 397 and XOR-ing the next
        // hash, and unchecked lets the product wrap. Example: Bitrate 2 and ConstantBitrate false
        // give 2 * 397 = 794, then 794 ^ 0 = 794. The same six members as in Equals take part.
        int hashCode = Bitrate;
        hashCode = (hashCode * 397) ^ ConstantBitrate.GetHashCode();
        hashCode = (hashCode * 397) ^ GopSize;
        hashCode = (hashCode * 397) ^ Resolution.GetHashCode();
        hashCode = (hashCode * 397) ^ ImageQuality;
        hashCode = (hashCode * 397) ^ TargetFrameRate;
        return hashCode;
      }
    }

    /// <summary>
    /// Writes one labelled line per member, joined with Environment.NewLine, with bitrate in bit/s
    /// and GOP size in pictures.
    /// </summary>
    public override string ToString() => $"Bitrate: {Bitrate} bit/s{Environment.NewLine}"
                                         + $"ConstantBitrate: {ConstantBitrate}{Environment.NewLine}"
                                         + $"GopSize: {GopSize} pictures{Environment.NewLine}"
                                         + $"Resolution: {Resolution}{Environment.NewLine}"
                                         + $"ImageQuality: {ImageQuality}{Environment.NewLine}"
                                         + $"TargetFrameRate: {TargetFrameRate}";
  }

  [DataContract]
  public class NoEncoderParameters : IEncoderParameters, IEquatable<NoEncoderParameters>
  {
    /// <summary>
    /// Shared instance built through the private constructor with Resolution.Zero.
    /// </summary>
    public static NoEncoderParameters Instance = new NoEncoderParameters();

    [DataMember]
    public Resolution Resolution { get; private set; }

    NoEncoderParameters() : this(Resolution.Zero) { }

    public NoEncoderParameters(Resolution res) => Resolution = res;

    public bool Equals(NoEncoderParameters other)
    {
      if (other is null)
        return false;
      if (ReferenceEquals(this, other))
        return true;
      // Only the resolution takes part in equality, hashing and the text form, so two instances
      // with the same resolution compare equal.
      return Resolution.Equals(other.Resolution);
    }

    public override bool Equals(object obj)
    {
      // Objects of any other type compare unequal, including an EncoderParameters with the same
      // resolution.
      if (obj is NoEncoderParameters o)
        return Equals(o);
      return false;
    }

    public override int GetHashCode() => Resolution.GetHashCode();

    public override string ToString() => $"{nameof(NoEncoderParameters)}-{Resolution}";
  }

  /// <summary>
  /// Thrown when an encoding is not supported
  /// </summary>
  [DataContract]
  public class EncodingCodecException : Exception
  {
    [DataMember]
    public EncodingType UnsupportedEncoding { get; }

    /// <summary>
    /// Each constructor appends the encoding to the text. For message "Open failed" the text
    /// becomes "Open failed (Unsupported encoding X)", with X the enum name, and the inner
    /// exception is kept.
    /// </summary>
    public EncodingCodecException(EncodingType unsupportedEncoding, string message, Exception exception)
      : base($"{message} (Unsupported encoding {unsupportedEncoding})", exception)
    {
      UnsupportedEncoding = unsupportedEncoding;
    }

    public EncodingCodecException(EncodingType unsupportedEncoding, string message)
      : base($"{message} (Unsupported encoding {unsupportedEncoding}.)")
    {
      UnsupportedEncoding = unsupportedEncoding;
    }

    public EncodingCodecException(EncodingType unsupportedEncoding)
      : base($"Unsupported encoding {unsupportedEncoding}.")
    {
      UnsupportedEncoding = unsupportedEncoding;
    }
  }

  [DataContract]
  public class EncodingFormatInfo
  {
    /// <summary>The real <see cref="EncodingType"/> of the encoding. This cannot be changed.</summary>
    [DataMember]
    public EncodingType EncodingType { get; }

    /// <summary>
    /// The payload analysis
    /// </summary>
    [DataMember]
    public IPayloadAnalysis PayloadAnalysis { get; }

    public EncodingFormatInfo(EncodingType encodingType, IPayloadAnalysis payloadAnalysis)
    {
      // The payload analysis is checked for null before any property is set.
      Guard.ArgumentNotNull(payloadAnalysis, nameof(payloadAnalysis));
      EncodingType = encodingType;
      PayloadAnalysis = payloadAnalysis;
    }

    public override string ToString()
    {
      return EncodingType.ToString();
    }
  }

  public static class EncodingTypeExtensions
  {
    /// <summary>
    /// This list is separate from the IsAudio range test, so a new audio value must be added here
    /// as well as placed in the audio range.
    /// </summary>
    public static readonly IReadOnlyList<EncodingType> AllAudioTypes = new List<EncodingType>()
    {
      EncodingType.MpegAudio,
      EncodingType.G711,
      EncodingType.G721,
      EncodingType.Aac,
      EncodingType.AdpcmMs,
      EncodingType.Pcm,
    };

    
    /// <summary>
    /// Relies on the enum order: video values lie strictly between None and NonVideoStartId.
    /// </summary>
    public static bool IsVideo(this EncodingType type)
    {
      return type > EncodingType.None && type < EncodingType.NonVideoStartId;
    }

    public static bool IsAudio(this EncodingType type)
    {
      // NonVideoStartId itself counts as audio, and AudioVideoEndId is the first value past the
      // range.
      return type >= EncodingType.NonVideoStartId && type < EncodingType.AudioVideoEndId;
    }

    public static bool IsMetadata(this EncodingType type)
    {
      // Anything not None and outside the video and audio ranges counts as metadata, so a new
      // enum value lands here unless placed in one of those ranges.
      return type != EncodingType.None && !type.IsVideo() && !type.IsAudio();
    }

    public static bool IsVideoSupportedByMp4Format(this EncodingType type)
    {
      // Scans the supported MP4 video list, matching on EncodingType only; an empty list yields
      // false.
      return Mp4Formats.SupportedVideoEncodings.Any(se => se.EncodingType == type);
    }

    public static bool IsAudioSupportedByMp4Format(this EncodingType type)
    {
      return Mp4Formats.SupportedAudioEncodings.Any(se => se.EncodingType == type);
    }

    public static bool AllFramesAreKeyFrames(this EncodingType type)
    {
      // Only the three listed JPEG-family encodings report every frame as a key frame. Any other
      // value, including None, gives false.
      switch (type)
      {
        case EncodingType.Mjpeg:
        case EncodingType.Mjpeg2000:
        case EncodingType.Jpeg2000:
          return true;

        default:
          return false;
      }
    }
  }
}
