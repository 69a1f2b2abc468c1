using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Lantedor.Configuration;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Represents a particular playback speed.
    /// </summary>
    [DataContract]
    public class PlaySpeed : IEquatable<PlaySpeed>, IComparable<PlaySpeed>
    {
        /// <summary>
        /// All available speeds. If you chose to add more speed, make sure to update the UI
        /// </summary>
        public static readonly ReadOnlyCollection<PlaySpeed> AllSpeeds;

        /// <summary>
        /// These are the fixed speeds that apply.
        /// </summary>
        internal static readonly ReadOnlyCollection<PlaySpeed> SlowMotionForwardSpeeds;

        internal static readonly ReadOnlyCollection<PlaySpeed> ForwardSpeeds;

        /// <summary>
        /// These are the fixed speeds that apply.
        /// </summary>
        internal static readonly ReadOnlyCollection<PlaySpeed> SlowMotionReverseSpeeds;

        internal static readonly ReadOnlyCollection<PlaySpeed> ReverseSpeeds;

        internal static readonly ReadOnlyCollection<PlaySpeed> Speeds;

        /// <summary>
        /// Speed before which playback switches to Key Frame only.
        /// </summary>
        public static int SwitchToKeyFrameSpeed;

        /// <summary>
        /// Target number of frames decoded per second in key frame only mode, no matter the play speed.
        /// </summary>
        public static int KeyFrameOnlyTargetFrameRate;

        /// <summary>
        /// These are the fixed speeds that apply in slow motion playback mode.
        /// </summary>
        internal static readonly ReadOnlyCollection<PlaySpeed> SlowMotionSpeeds;

        /// <summary>
        /// Range of speed when reversing that can start without key frame only mode.
        /// </summary>
        public static readonly PlaySpeed CommonReverseKeyFrameOnlyStartSpeed;

        /// <summary>
        /// Represents normal playback speed.
        /// </summary>
        public static readonly PlaySpeed Normal;

        /// <summary>
        /// Default slow motion speed.
        /// </summary>
        public static readonly PlaySpeed SlowMotionDefault;

        /// <summary>
        /// Default reverse playback speed.
        /// </summary>
        public static readonly PlaySpeed ReverseDefault;

        /// <summary>
        /// Default slow motion playback speed.
        /// </summary>
        public static readonly PlaySpeed ReverseSlowMotionDefault;

        /// <summary>
        /// Represents a live playback speed.
        /// </summary>
        public static readonly PlaySpeed Live;

        /// <summary>
        /// Play speed nominal value.
        /// </summary>
        [DataMember]
        public readonly double NominalSpeedValue;

        /// <summary>
        /// Play speed real value.
        /// </summary>
        [DataMember]
        public readonly double RealSpeedValue;

        /// <summary>
        /// Should show only key frame
        /// </summary>
        [DataMember]
        public readonly bool IsKeyFrameOnly;

        static PlaySpeed()
        {
            // The key-frame threshold must be read before AllSpeeds is built, because each
            // one-argument constructor uses it to set IsKeyFrameOnly.
            SwitchToKeyFrameSpeed = PlaySpeedConfiguration.Default.SwitchToKeyFrameSpeed;
            KeyFrameOnlyTargetFrameRate = PlaySpeedConfiguration.Default.KeyFrameOnlyTargetFrameRate;
            // Must stay sorted ascending: NearestValidPlaySpeed binary-searches it and
            // GetPlaySpeed needs each value to occur exactly once.
            AllSpeeds = Array.AsReadOnly(new[]
            {
                new PlaySpeed(-100),
                new PlaySpeed(-40),
                new PlaySpeed(-20),
                new PlaySpeed(-10),
                new PlaySpeed(-8),
                new PlaySpeed(-6),
                new PlaySpeed(-4),
                new PlaySpeed(-2),
                new PlaySpeed(-1),
                new PlaySpeed(-0.5),
                new PlaySpeed(-0.333),
                new PlaySpeed(-0.25),
                new PlaySpeed(-0.125),
                new PlaySpeed(0.125),
                new PlaySpeed(0.25),
                new PlaySpeed(0.333),
                new PlaySpeed(0.5),
                new PlaySpeed(1),
                new PlaySpeed(2),
                new PlaySpeed(4),
                new PlaySpeed(6),
                new PlaySpeed(8),
                new PlaySpeed(10),
                new PlaySpeed(20),
                new PlaySpeed(40),
                new PlaySpeed(100)
            });

            // These lookups throw if the value is missing from AllSpeeds, so changing the table
            // can break type initialization.
            Normal = GetPlaySpeed(1);
            CommonReverseKeyFrameOnlyStartSpeed = GetPlaySpeed(-10);
            SlowMotionDefault = GetPlaySpeed(0.125);
            ReverseDefault = GetPlaySpeed(-1);
            ReverseSlowMotionDefault = GetPlaySpeed(-0.125);
            // Live is created last and is not in AllSpeeds, so it is never reached by stepping
            // through speeds.
            Live = new LivePlaySpeed();

            // Slow motion is 0 < speed < 1 forward and -1 < speed < 0 reverse; normal lists hold
            // |speed| >= 1, so together they cover every table entry.
            SlowMotionForwardSpeeds = GenerateSpeeds(value => value.NominalSpeedValue > 0 && value.NominalSpeedValue < Normal.NominalSpeedValue);
            ForwardSpeeds = GenerateSpeeds(value => value.NominalSpeedValue >= Normal.NominalSpeedValue);
            SlowMotionReverseSpeeds = GenerateSpeeds(value => value.NominalSpeedValue > ReverseDefault.NominalSpeedValue && value.NominalSpeedValue < 0);
            ReverseSpeeds = GenerateSpeeds(value => value.NominalSpeedValue <= ReverseDefault.NominalSpeedValue);

            // Reverse speeds first, then forward, keeping the combined list in ascending order for
            // the step lookups.
            Speeds = Array.AsReadOnly(ReverseSpeeds.Concat(ForwardSpeeds).ToArray());
            SlowMotionSpeeds = Array.AsReadOnly(SlowMotionReverseSpeeds.Concat(SlowMotionForwardSpeeds).ToArray());
        }

        /// <summary>
        /// Returns the nearest valid playspeed to the one that is being requested.
        /// </summary>
        /// <param name="requestedPlaySpeed">Playspeed that is being requested</param>
        /// <returns>Nearest valid playspeed</returns>
        public static PlaySpeed NearestValidPlaySpeed(double requestedPlaySpeed)
        {
            // Exact valid value
            PlaySpeed exactMatch = AllSpeeds.FirstOrDefault(p => p.NominalSpeedValue == requestedPlaySpeed);
            if (exactMatch != null)
            {
                return exactMatch;
            }

            // Reached only if no exact match was found, so the search normally yields a negative
            // insertion point.
            int index = Array.BinarySearch(AllSpeeds.Select(p => p.NominalSpeedValue).ToArray(), requestedPlaySpeed);
            if (index >= 0)
            {
                return AllSpeeds[index];
            }

            index = ~index;

            if (index == 0)
            {
                return AllSpeeds.First();
            }

            if (index >= AllSpeeds.Count)
            {
                return AllSpeeds.Last();
            }

            PlaySpeed lower = AllSpeeds[index - 1];
            PlaySpeed higher = AllSpeeds[index];

            double lowerDistance = Math.Abs(requestedPlaySpeed - lower.NominalSpeedValue);
            double higherDistance = Math.Abs(requestedPlaySpeed - higher.NominalSpeedValue);

            // Ties go to the higher value, e.g. 3 lies between 2 and 4 and returns 4.
            return higherDistance <= lowerDistance ? higher : lower;
        }

        private static ReadOnlyCollection<PlaySpeed> GenerateSpeeds(Func<PlaySpeed, bool> predicate)
        {
            return Array.AsReadOnly(AllSpeeds.Where(playSpeed => predicate(playSpeed)).OrderBy(playSpeed => playSpeed.NominalSpeedValue).ToArray());
        }

        private static PlaySpeed GetPlaySpeed(double value)
        {
            return AllSpeeds.Single(playSpeed => playSpeed.NominalSpeedValue == value);
        }

        /// <summary>
        /// Gets the real speed value (without direction).
        /// </summary>
        public double AbsoluteRealSpeed => Math.Abs(RealSpeedValue);

        /// <summary>
        /// Gets the nominal speed value (without direction).
        /// </summary>
        public double AbsoluteNominalSpeed => Math.Abs(NominalSpeedValue);

        /// <summary>
        /// Gets whether this is forward playback.
        /// </summary>
        public bool IsForward => NominalSpeedValue > 0;

        /// <summary>
        /// Gets whether this is reverse playback.
        /// </summary>
        public bool IsReverse => !IsForward;

        /// <summary>
        /// Gets whether playback should show all frames.
        /// </summary>
        public bool IsAllFrame => !IsKeyFrameOnly;

        /// <summary>
        /// Gets whether playback is reverse, all frames.
        /// </summary>
        public bool IsSmoothReverse => IsAllFrame && IsReverse;

        /// <summary>
        /// Gets whether playback is forward, all frames.
        /// </summary>
        public bool IsSmoothForward => IsAllFrame && IsForward;

        /// <summary>
        /// Gets whether this is normal-speed.
        /// </summary>
        public bool IsNormalSpeed => AbsoluteRealSpeed == Normal.NominalSpeedValue;

        /// <summary>
        /// Gets whether this is live playback.
        /// </summary>
        public virtual bool IsLive => false;

        /// <summary>
        /// Gets whether this is slow-motion playback.
        /// </summary>
        public bool IsSlowMotion => AbsoluteNominalSpeed < 1;

        /// <summary>
        /// Gets the next setting to use (higher speed).
        /// </summary>
        public virtual PlaySpeed NextPlaySpeed
        {
            get
            {
                // Picks the next entry above this speed in the same slow or normal list; at the
                // end of a list, or across zero, the same speed is returned as a new instance.
                var nextSpeed = (IsSlowMotion ? SlowMotionSpeeds : Speeds).FirstOrDefault(t => t.NominalSpeedValue > NominalSpeedValue) ?? new PlaySpeed(NominalSpeedValue);

                // Stepping never crosses zero; moving from -0.125 to 0.125 would be a direction
                // change and is refused.
                return IsDirectionChange(nextSpeed) ? new PlaySpeed(NominalSpeedValue) : nextSpeed;
            }
        }

        /// <summary>
        /// Gets the key frame interval.
        /// </summary>
        public double KeyFrameInterval => AbsoluteNominalSpeed / KeyFrameOnlyTargetFrameRate;

        /// <summary>
        /// Gets the previous setting to use (lower speed).
        /// </summary>
        public virtual PlaySpeed PreviousPlaySpeed
        {
            get
            {
                // Walks the same list from the top down to find the next lower speed.
                var nextSpeed = (IsSlowMotion ? SlowMotionSpeeds : Speeds).Reverse().FirstOrDefault(x => x.NominalSpeedValue < NominalSpeedValue) ?? new PlaySpeed(NominalSpeedValue);

                return IsDirectionChange(nextSpeed) ? new PlaySpeed(NominalSpeedValue) : nextSpeed;
            }
        }

        /// <summary>
        /// Gets whether the audio should be synced to playback
        /// </summary>
        public bool IsAudioSpeed => (int)NominalSpeedValue == (int)Normal.NominalSpeedValue;

        /// <summary>
        /// Constructor for all values of play speed object.
        /// </summary>
        /// <param name="playSpeed">Nominal play speed value.</param>
        /// <param name="realPlaySpeed">Actual play speed.</param>
        /// <param name="isKeyFrameOnly">Whether this should decode only key frames.</param>
        public PlaySpeed(double playSpeed, double realPlaySpeed, bool isKeyFrameOnly)
        {
            // Rounding to 3 decimals makes values like 1/3 match the table entry 0.333 for
            // equality and lookup.
            NominalSpeedValue = Math.Round(playSpeed, 3);
            RealSpeedValue = Math.Round(realPlaySpeed, 3);

            // The check runs after rounding, so 0.0004 is rejected while 0.0005 rounds to 0.001
            // and is accepted.
            if (AbsoluteNominalSpeed < 0.001)
            {
                throw new ArgumentException(string.Format("Speed lower than 0.001 are not an acceptable playspeed ({0})", playSpeed), nameof(playSpeed));
            }

            if (AbsoluteRealSpeed < 0.001)
            {
                throw new ArgumentException(string.Format("Speed lower than 0.001 are not an acceptable playspeed ({0})", realPlaySpeed), nameof(realPlaySpeed));
            }

            IsKeyFrameOnly = isKeyFrameOnly;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="value">Equivalent speed</param>
        /// <param name="realPlaySpeed">Actual speed</param>
        public PlaySpeed(double value, double realPlaySpeed)
            : this(value, realPlaySpeed, GetDefaultIsKeyFrameOnlyValue(value))
        {
        }

        /// <summary>
        /// Constructor for normal values of play speed object.
        /// </summary>
        /// <param name="playSpeed">Equivalent speed</param>
        public PlaySpeed(double playSpeed)
            : this(playSpeed, playSpeed)
        {
        }

        /// <summary>
        /// Only nominal value, key-frame mode and liveness count; real speed is ignored, so Live
        /// equals nothing in the table despite nominal 1.
        /// </summary>
        public static bool operator ==(PlaySpeed self, PlaySpeed other)
        {
            if (ReferenceEquals(self, other))
            {
                return true;
            }

            if (ReferenceEquals(self, null))
            {
                return false;
            }

            if (ReferenceEquals(other, null))
            {
                return false;
            }

            // Hash code uses only the nominal value, which is consistent with this equality.
            return other.NominalSpeedValue == self.NominalSpeedValue &&
                   other.IsKeyFrameOnly == self.IsKeyFrameOnly &&
                   other.IsLive == self.IsLive;
        }

        public static bool operator !=(PlaySpeed self, PlaySpeed other)
        {
            return !(self == other);
        }

        public bool IsRealSpeedEquals(PlaySpeed other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (ReferenceEquals(this, null))
            {
                return false;
            }

            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return other.RealSpeedValue == RealSpeedValue && other.IsKeyFrameOnly == IsKeyFrameOnly;
        }

        public bool Equals(PlaySpeed other)
        {
            return this == other;
        }

        public override bool Equals(object other)
        {
            return Equals(other as PlaySpeed);
        }

        public override int GetHashCode()
        {
            return NominalSpeedValue.GetHashCode();
        }

        /// <summary>
        /// Gets whether the specified speed is the opposite playback-direction than this one.
        /// </summary>
        /// <param name="other">Speed to compare to.</param>
        /// <returns>Whether the playback direction changes.</returns>
        public bool IsDirectionChange(PlaySpeed other)
        {
            return other.IsForward != IsForward;
        }

        /// <summary>
        /// Returns whether the current speed is faster than the other.
        /// </summary>
        public bool IsFasterThan(PlaySpeed other)
        {
            return AbsoluteNominalSpeed > other.AbsoluteNominalSpeed;
        }

        /// <summary>
        /// Gets whether the specified speed changes the key-frame only property (the other one is different)
        /// </summary>
        /// <param name="other">Speed to compare to.</param>
        /// <returns>Whether the mode of play switches to or from all-frame and key-frames.</returns>
        public bool IsSwitchingMode(PlaySpeed other)
        {
            return IsKeyFrameOnly != other.IsKeyFrameOnly;
        }

        public bool IsSwitchingToAllFrame(PlaySpeed other)
        {
            return IsKeyFrameOnly && !other.IsKeyFrameOnly;
        }

        public bool IsSwitchingToKeyFrameOnly(PlaySpeed other)
        {
            return !IsKeyFrameOnly && other.IsKeyFrameOnly;
        }

        public PlaySpeed DisableSmoothReverse()
        {
            if (IsSmoothReverse)
            {
                // Keeps the same speeds but forces key-frame-only decoding for reverse playback.
                return new PlaySpeed(NominalSpeedValue, RealSpeedValue, true);
            }

            return this;
        }

        public override string ToString()
        {
            return $"{RealSpeedValue:F2}x{(IsLive ? " (live)" : IsSlowMotion ? " (slow motion)" : string.Empty)}{(IsKeyFrameOnly ? " (kfo)" : string.Empty)}";
        }

        public PlaySpeed ToForwardSpeed()
        {
            return IsForward ? this : GetInverseSpeed();
        }

        public PlaySpeed ToReverseSpeed()
        {
            return IsReverse ? this : GetInverseSpeed();
        }

        private PlaySpeed GetInverseSpeed()
        {
            // Key-frame mode is carried over as is rather than recomputed from the threshold.
            return new PlaySpeed(-NominalSpeedValue, -RealSpeedValue, IsKeyFrameOnly);
        }

        /// <summary>
        /// Check if important properties are identical.
        /// </summary>
        /// <param name="other">Speed to compare to.</param>
        /// <returns>Same thing</returns>
        public bool IsSamePlaybackMode(PlaySpeed other)
        {
            return !IsDirectionChange(other) &&
                   IsKeyFrameOnly == other.IsKeyFrameOnly &&
                   IsSlowMotion == other.IsSlowMotion;
        }

        public int CompareTo(PlaySpeed other)
        {
            if (NominalSpeedValue < other.NominalSpeedValue)
            {
                return -1;
            }

            if (NominalSpeedValue > other.NominalSpeedValue)
            {
                return 1;
            }

            return 0;
        }

        private static bool GetDefaultIsKeyFrameOnlyValue(double value)
        {
            // With the default threshold 6, speeds of 6x and above in either direction decode key
            // frames only.
            return Math.Abs(value) >= SwitchToKeyFrameSpeed;
        }
    }
}
