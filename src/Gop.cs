/*
 * Tracks the time span and frame count of a group of pictures, widening the span as frame times
 * arrive in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Media.Common
{
    public sealed class Gop
    {
        public Gop(DateTime firstFrame)
        {
            EndTime = firstFrame;
            StartTime = firstFrame;
            Size = 1;
        }

        /// <summary>
        /// The list must not be empty, because Min and Max throw on an empty sequence.
        /// </summary>
        public Gop(IList<DateTime> frameTimes)
        {
            StartTime = frameTimes.Min();
            EndTime = frameTimes.Max();
            Size = frameTimes.Count;
        }

        /// <summary>
        /// A time equal to a bound changes neither bound, but every call, duplicates included, adds
        /// one to Size.
        /// </summary>
        public void AddNext(DateTime frameTime)
        {
            if (frameTime > EndTime)
            {
                EndTime = frameTime;
            }
            else if (frameTime < StartTime)
            {
                StartTime = frameTime;
            }

            ++Size;
        }

        public int Size { get; private set; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"{StartTime:HH:mm:ss.fff}->{EndTime:HH:mm:ss.fff} (Size:{Size})";
        }
    }
}
