/*
 * Gives wall-clock time from DateTime and monotonic elapsed time from one Stopwatch started when
 * the clock is constructed.
 */
using System;
using System.Diagnostics;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        private readonly Stopwatch swStartingTime = Stopwatch.StartNew();
        private static readonly IClock instance = new SystemClock();

        public static IClock Instance => instance;

        public DateTime UtcNow => DateTime.UtcNow;

        public DateTime Now => DateTime.Now;

        /// <summary>
        /// These are Stopwatch ticks, not DateTime ticks; divide by Frequency to get seconds.
        /// </summary>
        public long Ticks => swStartingTime.ElapsedTicks;

        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => swStartingTime.Elapsed;
    }
}
