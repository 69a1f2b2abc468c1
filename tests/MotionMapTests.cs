/*
 * Checks MotionMap, a grid of motion flags, through a helper that builds a 10 by 8 map with chosen
 * cells set. The tests cover cell counts, the bounding rectangle of the set cells, flipping,
 * resetting, how changing the dimensions treats existing cells, equality between copies, and a
 * round trip through StreamAdditionalInfo serialization.
 */
using System.Collections;
using System.Windows;
using Xunit;

namespace Lantedor.Media.Common.Tests
{
    public class MotionMapTests
    {
        private static MotionMap MapWithMotionAt(params (int X, int Y)[] cells)
        {
            var map = new MotionMap();
            // Every test map is 10 by 8, so TotalBlockCount is 80 and Flip below turns 2 set cells
            // into 78.
            map.SetMapDimensions(10, 8);
            foreach (var (x, y) in cells)
            {
                map.SetMotion(x, y, true);
            }

            return map;
        }

        [Fact]
        public void TracksMotionCellsAndTheirRectangle()
        {
            var map = MapWithMotionAt((3, 2));
            // The assertions below expect this vector to mark (6, 5) and the next one to leave (1,
            // 1) unset.
            map.AddVector(6, 5, 0.6f, 0.4f);
            map.AddVector(1, 1, 0.5f, 0.4f);

            Assert.Equal(80, map.TotalBlockCount);
            Assert.True(map.IsMotion(3, 2));
            Assert.True(map.IsMotion(6, 5));
            Assert.False(map.IsMotion(1, 1));
            Assert.Equal(2, map.TotalMotionBlockCount);

            map.GetRectangle(out Rect rect);
            // Cells (3, 2) and (6, 5) give x 3, y 2, width 6 - 3 = 3 and height 5 - 2 = 3, so the
            // size is the span between the extreme cells. Likewise cells (5, 1), (9, 3) and (2, 6)
            // give x 2 to 9 and y 1 to 6, that is 7 by 5.
            Assert.Equal(new Rect(3, 2, 3, 3), rect);
            MapWithMotionAt((5, 1), (9, 3), (2, 6)).GetRectangle(out rect);
            Assert.Equal(new Rect(2, 1, 7, 5), rect);

            map.Flip();
            Assert.Equal(78, map.TotalMotionBlockCount);
            map.Reset();
            Assert.Equal(0, map.TotalMotionBlockCount);
            map.GetRectangle(out rect);
            // With no cell set, the expected rectangle is all zeros.
            Assert.Equal(new Rect(0, 0, 0, 0), rect);
        }

        [Fact]
        public void NewDimensionsDiscardTheCellsAndTheSameKeepThem()
        {
            var map = MapWithMotionAt((3, 2));
            // Setting the dimensions the map already has keeps the set cells, while the 5 by 4
            // call after it clears them.
            map.SetMapDimensions(10, 8);
            Assert.True(map.IsMotion(3, 2));

            map.SetMapDimensions(5, 4);
            Assert.Equal(0, map.TotalMotionBlockCount);
            // A zero width followed by Reset is expected to leave Values null.
            map.SetMapDimensions(0, 4);
            map.Reset();
            Assert.Null(map.Values);
        }

        [Fact]
        public void CopiesCompareByCellsAndSurviveSerialization()
        {
            var map = MapWithMotionAt((3, 2), (9, 7));
            var copy = new MotionMap(map);
            Assert.True(copy.Equals(map));
            copy.SetMotion(0, true);
            Assert.False(copy.Equals(map));
            // Same dimensions but no set cells, so cell contents decide equality.
            Assert.False(new MotionMap(10, 8, new BitArray(80)).Equals(map));

            var read = Assert.IsType<MotionMap>(StreamAdditionalInfo.Deserialize(StreamAdditionalInfo.Serialize(map)));
            // The deserialized map is expected to carry the default macro block width.
            Assert.Equal((10, 8, MotionMap.DefaultMacroBlockWidth), (read.Width, read.Height, read.MacroBlockWidth));
            Assert.True(read.IsMotion(3, 2));
            Assert.True(read.IsMotion(9, 7));
            Assert.False(read.IsMotion(4, 2));
            Assert.Equal(2, read.TotalMotionBlockCount);
            Assert.True(read.Equals(map));
            // Two maps that have never been sized still compare equal.
            Assert.True(new MotionMap().Equals(new MotionMap()));
        }
    }
}
