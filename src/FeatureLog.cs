using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Logging.Core;
using Utilities;

namespace Lantedor.Media.Common
{
  public static class FeatureLoggerExtensions
  {
    /// <summary>
    /// An extension process:
    /// (1) if instanceLogger SHOULD log debug events, return featureLogger
    /// (2) if featureLogger SHOULD log debug events, return a new logger based on featureLogger that need
    /// instanceLogger
    /// (3) else, do not log debug : return null.
    /// </summary>
    /// <param name="featureLogger">The logger associated to a feature</param>
    /// <param name="instanceLogger">The instant logger to use to log, if required. Can be null</param>
    /// <returns>Returns an enabled logger if the debug event should be logged; returns null otherwise.</returns>
    public static EnabledLogger? ForDebug(this ILogger featureLogger, ILogger instanceLogger)
    {
      return featureLogger.ForInstance(instanceLogger, LogSeverity.Debug);
    }

    public static EnabledLogger? ForWarning(this ILogger featureLogger, ILogger instanceLogger)
    {
      return featureLogger.ForInstance(instanceLogger, LogSeverity.Warning);
    }
    public static EnabledLogger? ForError(this ILogger featureLogger, ILogger instanceLogger)
    {
      return featureLogger.ForInstance(instanceLogger, LogSeverity.Error);
    }

    public static EnabledLogger? ForFatal(this ILogger featureLogger, ILogger instanceLogger)
    {
      return featureLogger.ForInstance(instanceLogger, LogSeverity.Fatal);
    }

    public static EnabledLogger? ForInfo(this ILogger featureLogger, ILogger instanceLogger)
    {
      return featureLogger.ForInstance(instanceLogger, LogSeverity.Info);
    }

    public static EnabledLogger? ForPerf(this ILogger featureLogger, ILogger instanceLogger)
    {
      return featureLogger.ForInstance(instanceLogger, LogSeverity.Performance);
    }

    public static EnabledLogger? ForInstance(this ILogger featureLogger, ILogger instanceLogger, LogSeverity severity)
    {
      // The instance logger's own enabled severity wins; otherwise the feature logger is used,
      // tagged with the instance's short name, or null when that severity is off.
      return instanceLogger?.FromLogSeverity(severity)
             ?? (featureLogger.IsSeverityEnabled(severity)
                  ? new EnabledLogger(featureLogger, severity, instanceLogger?.ShortName())
                  : default(EnabledLogger?));
    }

    public static string ShortName(this ILogger logger)
    {
      var fullName = logger.FullName;
      // Remove suffix.
      var endIndexOfShortName = fullName.IndexOf('#');
      if (endIndexOfShortName == -1)
        endIndexOfShortName = fullName.Length - 1;

      // Searches back from the suffix start for the last '.'; not found gives -1, and +1 turns
      // that into 0.
      var startIndexOfShortName = fullName.LastIndexOf('.', endIndexOfShortName, endIndexOfShortName) + 1;

      // IndexOf returns -1 if character not found.
      // Add 1 to pass from -1 to 0.
      return fullName.Substring(startIndexOfShortName);
    }
  }

  /// <summary>
  /// A class that provides loggers based on predefined, archive-viewer-related names.
  /// </summary>
  public static class FeatureLog
  {
    /// <summary>
    /// Each feature logger is named after an empty marker class below, so logging can be turned on
    /// per feature by class name.
    /// </summary>
    public static ILogger ArchiveViewingLimitation { get; } =
      GlobalLogManager.GetClassLogger(typeof(ArchiveViewingLimitation));

    public static ILogger CameraBlocking { get; } = GlobalLogManager.GetClassLogger(typeof(CameraBlocking));

    public static ILogger AsfConversion { get; } = GlobalLogManager.GetClassLogger(typeof(AsfConversion));

    public static ILogger MediaPlayerInitialization { get; } = GlobalLogManager.GetClassLogger(typeof(MediaPlayerInitialization));

    public static ILogger GenerationChange { get; } = GlobalLogManager.GetClassLogger(typeof(GenerationChange));

    public static ILogger BandwidthControl { get; } = GlobalLogManager.GetClassLogger(typeof(BandwidthControl));

    public static ILogger FrameDrop { get; } = GlobalLogManager.GetClassLogger(typeof(FrameDrop));

    public static ILogger SdpUpdates { get; } = GlobalLogManager.GetClassLogger(typeof(SdpUpdates));

    public static ILogger StreamPrefetch { get; } = GlobalLogManager.GetClassLogger(typeof(StreamPrefetch));

    public static ILogger PipelineFlow { get; } = GlobalLogManager.GetClassLogger(typeof(PipelineFlow));
  }

  /// <summary>
  /// Empty marker types that only serve as logger names for FeatureLog.
  /// </summary>
  public class ArchiveViewingLimitation
  {
  }

  public class CameraBlocking
  {
  }
  public class AsfConversion
  {
  }
  public class GenerationChange
  {
  }
  public class MediaPlayerInitialization
  {
  }
  public class BandwidthControl
  {
  }
  public class FrameDrop
  {
  }
  public class SdpUpdates
  {
  }
  public class StreamPrefetch
  {
  }
  public class PipelineFlow
  {
  }
}
