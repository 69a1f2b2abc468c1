/*
 * Checks PlaySpeed: snapping a requested speed to its table, stepping to the next or previous
 * speed, the Live speed, normal-speed detection and the key-frame-only threshold. A final test
 * reads PlaySpeedConfiguration through GlobalConfigurationManager. It expects defaults for a
 * missing section, and it expects out-of-range values in a temporary settings file to be clamped.
 */
using System;
using System.IO;
using Lantedor.Configuration;
using Xunit;

namespace Lantedor.Media.Common.Tests
{
    public class PlaySpeedTests
    {
        [Theory]
        [InlineData(1, 1)]
        [InlineData(3, 4)]
        [InlineData(-0.3, -0.333)]
        [InlineData(0.01, 0.125)]
        [InlineData(250, 100)]
        [InlineData(-500, -100)]
        public void FindsTheNearestSpeedOfTheTable(double requested, double nearest)
        {
            // Worked cases: 3 snaps to 4, -0.3 to -0.333 and 0.01 to 0.125, while 250 and -500
            // clamp to the ends of the table, 100 and -100.
            Assert.Equal(nearest, PlaySpeed.NearestValidPlaySpeed(requested).NominalSpeedValue);
        }

        [Fact]
        public void StepsWithinItsListWithoutChangingDirection()
        {
            Assert.Equal(new PlaySpeed(2), PlaySpeed.Normal.NextPlaySpeed);
            // Stepping down from Normal stays at Normal rather than crossing into slow motion.
            // Stepping up from 100 stays at 100, and stepping down from SlowMotionDefault stays
            // there.
            Assert.Equal(PlaySpeed.Normal, PlaySpeed.Normal.PreviousPlaySpeed);
            Assert.Equal(new PlaySpeed(-2), PlaySpeed.ReverseDefault.PreviousPlaySpeed);
            Assert.Equal(new PlaySpeed(100), new PlaySpeed(100).NextPlaySpeed);
            Assert.Equal(new PlaySpeed(0.25), PlaySpeed.SlowMotionDefault.NextPlaySpeed);
            Assert.Equal(PlaySpeed.SlowMotionDefault, PlaySpeed.SlowMotionDefault.PreviousPlaySpeed);

            Assert.True(PlaySpeed.Live.IsLive);
            // Live has no faster step, so Next returns the same instance. Stepping down leaves
            // live play for ReverseDefault.
            Assert.Same(PlaySpeed.Live, PlaySpeed.Live.NextPlaySpeed);
            Assert.Same(PlaySpeed.ReverseDefault, PlaySpeed.Live.PreviousPlaySpeed);
            Assert.NotEqual(PlaySpeed.Normal, PlaySpeed.Live);
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(-1, true)]
        [InlineData(2, false)]
        [InlineData(0.5, false)]
        public void NormalSpeedIsOneTimesInEitherDirection(double speed, bool isNormal)
        {
            // Only a magnitude of exactly 1 counts, forward or reverse.
            Assert.Equal(isNormal, new PlaySpeed(speed).IsNormalSpeed);
        }

        [Fact]
        public void FastSpeedsShowKeyFramesOnly()
        {
            Assert.Equal(6, PlaySpeed.SwitchToKeyFrameSpeed);
            Assert.False(new PlaySpeed(4).IsKeyFrameOnly);
            // The threshold holds by magnitude: 6 and -6 are key-frame-only and 4 is not. At 6 the
            // expected key frame interval is 2.
            Assert.True(new PlaySpeed(6).IsKeyFrameOnly);
            Assert.True(new PlaySpeed(-6).IsKeyFrameOnly);
            Assert.Equal(2, new PlaySpeed(6).KeyFrameInterval);
            Assert.True(PlaySpeed.ReverseDefault.DisableSmoothReverse().IsKeyFrameOnly);
            // Speeds too small to be in the table are refused. A zero second argument is refused
            // as well.
            Assert.Throws<ArgumentException>(() => new PlaySpeed(0.0004));
            Assert.Throws<ArgumentException>(() => new PlaySpeed(1, 0));
        }

        [Fact]
        public void ConfigurationHasDefaultsAndClampsItsValues()
        {
            var defaults = GlobalConfigurationManager.GetConfigurationSection<PlaySpeedConfiguration>("NoSuchSettings");
            // An unknown section name is expected to yield the defaults 6 and 3.
            Assert.Equal((6, 3), (defaults.SwitchToKeyFrameSpeed, defaults.KeyFrameOnlyTargetFrameRate));

            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlaySpeedClamp.gconfig");
            // The KeyFrameOnlyFPS attribute feeds KeyFrameOnlyTargetFrameRate, and the values 0
            // and 500 are expected back as 1 and 120. The file sits under the name passed to
            // GetConfigurationSection. The finally block deletes it even when an assertion fails.
            File.WriteAllText(path, "<settings><mediaPlayer SwitchToKeyFrameSpeed=\"0\" KeyFrameOnlyFPS=\"500\" /></settings>");
            try
            {
                var clamped = GlobalConfigurationManager.GetConfigurationSection<PlaySpeedConfiguration>("PlaySpeedClamp");
                Assert.Equal((1, 120), (clamped.SwitchToKeyFrameSpeed, clamped.KeyFrameOnlyTargetFrameRate));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
