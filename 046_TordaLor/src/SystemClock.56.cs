/*
 * Supplies wall-clock times from DateTime and monotonic timing from a stopwatch started when the
 * single instance is built.
 */
using System;
using System.Diagnostics;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        private readonly Stopwatch monothonicStopWatch = Stopwatch.StartNew();

        private static readonly IClock instance = new SystemClock();

        public static IClock Instance => instance;

        public DateTime UtcNow => DateTime.UtcNow;

        public DateTime Now => DateTime.Now;

        /// <summary>
        /// Divide by Frequency to get seconds: 5000000 ticks at a Frequency of 10000000 per second
        /// is 0.5 s.
        /// </summary>
        public long Ticks => monothonicStopWatch.ElapsedTicks;

        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => monothonicStopWatch.Elapsed;
    }
}
