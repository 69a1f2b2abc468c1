/*
 * Exercises several shared helpers. A fixed-size ring summarizes its recent values and can time a
 * block of code. Generation markers are ordered, and the span of a group of pictures grows as
 * frames are added. Unions of two to four cases dispatch on the case held and compare by value. A
 * timestamped container holds stream events looked up by type, and a collector samples the
 * machine's CPU, memory and network use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lantedor.VideoSurveillance.Common.Definitions;
using Xunit;

namespace Lantedor.Media.Common.Tests
{
    public class StatisticsTests
    {
        [Fact]
        public void SummarisesTheLastValuesOfTheRing()
        {
            // A ring of 4 slots: the fifth value pushes out 99, leaving 10, 20, 30 and 40, whose
            // average is 100 / 4 = 25.
            var accumulator = new StatisticsAccumulator(4);
            foreach (var value in new double[] { 99, 10, 20, 30, 40 })
            {
                accumulator.Add(value);
            }

            var stats = accumulator.GetStats();
            Assert.Equal((10, 40, 25, 40), (stats.Min, stats.Max, stats.Average, stats.P95));

            var partlyFilled = new StatisticsAccumulator(4);
            partlyFilled.Add(8);
            // One value of 8 in a ring of 4 gives a minimum of 0 and an average of 8 / 4 = 2, so
            // empty slots count as zeros.
            Assert.Equal((0, 2), (partlyFilled.GetStats().Min, partlyFilled.GetStats().Average));
        }

        [Fact]
        public void MeasuresTheTimeSpentInside()
        {
            var accumulator = new StatisticsAccumulator(1);
            using (accumulator.Measure())
            {
                Thread.Sleep(60);
            }

            // The bounds assume that the measurement is recorded in milliseconds.
            Assert.InRange(accumulator.GetStats().Max, 50, 10000);
        }
    }

    public class GenerationTests
    {
        [Fact]
        public void GenerationsOrderAfterTheReservedOnes()
        {
            var next = Generation.First.Next();
            var later = next.Next();

            Assert.True(Generation.None.CompareTo(Generation.Live) < 0);
            Assert.True(Generation.Live.CompareTo(Generation.First) < 0);
            Assert.True(Generation.First.CompareTo(next) < 0 && next.CompareTo(later) < 0);
            // Next from either reserved value goes to First, not from one reserved value to the
            // other.
            Assert.Equal(Generation.First, Generation.Live.Next());
            Assert.Equal(Generation.First, Generation.None.Next());
            Assert.Equal(later, Generation.Deserialize(later.Serialize()));
            Assert.Equal(("None", "Live", "#2"), (Generation.None.ToString(), Generation.Live.ToString(), Generation.First.ToString()));
            // Both a null reference and the value deserialized from 0 count as none.
            Assert.True(Generation.IsNullOrNone(null) && Generation.IsNullOrNone(Generation.Deserialize(0)));
            Assert.False(Generation.IsNullOrNone(Generation.First));
        }

        [Fact]
        public void GopsSpanOutOfOrderFramesAndMembersShareThem()
        {
            var start = new DateTime(2026, 12, 14, 8, 0, 0);
            // The group starts with a frame one second in, and the later additions arrive out of
            // order.
            var gop = new Gop(start.AddSeconds(1));
            var member = new GopMembership(0, gop);
            gop.AddNext(start.AddSeconds(3));
            gop.AddNext(start);

            // Start and end are the earliest and latest times added, not the first and last; the
            // member reads the shared group, so it sees frames added after it was made.
            Assert.Equal((3, start, start.AddSeconds(3)), (member.GopSize, member.GopStart, member.GopEnd));
            Assert.Equal("Position: 0 in '08:00:00.000->08:00:03.000 (Size:3)'", member.ToString());
            Assert.True(member.IsSameGop(new GopMembership(2, gop)));
            // A separate group with the same times is a different group, so IsSameGop compares
            // group instances, not their span and size.
            Assert.False(member.IsSameGop(new GopMembership(0, new Gop(new List<DateTime> { start, start.AddSeconds(3), start }))));
            Assert.Throws<ArgumentNullException>(() => new GopMembership(0, null));
        }
    }

    public class UnionTests
    {
        [Fact]
        public void DispatchesOnTheCaseHeld()
        {
            // The implicit conversion from int builds the first case.
            Union<int, string> number = 42;
            Union<int, string> text = Union<int, string>.Create("abc");
            string done = null;

            Assert.Equal(43, number.Eval(i => i + 1, s => s.Length));
            Assert.Equal(3, text.Eval(i => i + 1, s => s.Length));
            // With a handler for the first case only, a union holding the second case yields 0,
            // the default of int.
            Assert.Equal(0, text.Eval<int>(i => i));
            text.Do(s => done = "int", s => done = s);
            Assert.Equal("abc", done);
        }

        [Fact]
        public void EqualsOnlyTheSameCaseWithAnEqualItem()
        {
            Assert.True(Union<int, string>.Create(7) == Union<int, string>.Create(7));
            Assert.True(Union<int, string>.Create(7) != Union<int, string>.Create(8));
            Assert.False(new Union<string, string>.Case1("x").Equals(new Union<string, string>.Case2("x")));
            Assert.True((Union<int, string>)null == null);
            Assert.False(null == Union<int, string>.Create(7));
            Assert.True(Union<int, string, bool, double>.Create(true) == new Union<int, string, bool, double>.Case3(true));
            // Five entries collapse to four: the two Case1(null) of Union<string> are equal, while
            // the others differ by union type or case, so null items hash and compare without
            // error.
            Assert.Equal(4, new HashSet<object> { new Union<string>.Case1(null), new Union<string>.Case1(null), new Union<int, string>.Case2(null),
                new Union<int, int, string>.Case3(null), new Union<int, string, bool, double>.Case2(null) }.Count);
        }
    }

    public class StreamEventTests
    {
        private sealed class Alarm : IStreamEvent
        {
        }

        private sealed class Note : IStreamEvent
        {
        }

        [Fact]
        public void FindsMessagesByType()
        {
            var note = new Note();
            var messages = new List<IStreamEvent> { new Alarm(), note };
            // The container copies the list when it is built, so the Note added next is not seen.
            var container = new StreamEventContainer(DateTime.UtcNow, Generation.First, messages);
            messages.Add(new Note());

            Assert.True(container.HasMessage<Alarm>());
            Assert.Same(note, container.GetMessage<Note>());
            Assert.Equal(2, container.GetMessages().Count);

            // A container built without messages reports none and returns null rather than
            // throwing.
            var marker = new StreamEventContainer(DateTime.UtcNow, Generation.First);
            Assert.False(marker.HasMessage<Alarm>());
            Assert.Null(marker.GetMessage<Note>());
            Assert.Empty(marker.GetMessages());
        }
    }

    public class ResourceInfoTests
    {
        [Fact]
        public void CollectsTheMachinesCpuMemoryAndNetworkUse()
        {
            // Port 0 lets the system choose a free loopback port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var collector = new ResourceInfoCollector())
            using (var client = new TcpClient())
            {
                client.Connect((IPEndPoint)listener.LocalEndpoint);
                using (var server = listener.AcceptTcpClient())
                {
                    var chunk = new byte[64 * 1024];
                    var stopwatch = Stopwatch.StartNew();
                    // Sends and drains 64 KiB chunks until the collector reports both CPU use and
                    // received traffic, giving up after ten seconds so that the asserts below
                    // report the failure.
                    while ((collector.CpuUsage == 0 || collector.NetworkReceived == 0) && stopwatch.Elapsed < TimeSpan.FromSeconds(10))
                    {
                        client.GetStream().Write(chunk, 0, chunk.Length);
                        while (server.Available > 0)
                        {
                            server.GetStream().Read(chunk, 0, chunk.Length);
                        }

                        Thread.Sleep(10);
                    }
                }

                // CPU and memory are checked as fractions of one, and NetworkReceived must be at
                // least 1.
                Assert.InRange(collector.CpuUsage, 0.0001, 1);
                Assert.InRange(collector.NetworkReceived, 1, int.MaxValue);
                Assert.InRange(collector.MemoryUsage, 0.0001, 1);
            }

            listener.Stop();
        }
    }
}
