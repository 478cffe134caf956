/*
 * Provides wall-clock time from DateTime and monotonic timing from a stopwatch started with the
 * shared instance.
 */
using System;
using System.Diagnostics;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        public static IClock Instance { get; } = new SystemClock();

        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public DateTime UtcNow => DateTime.UtcNow;
        public DateTime Now => DateTime.Now;

        /// <summary>
        /// These are raw stopwatch ticks; divide by Frequency for seconds, e.g. 5,000,000 /
        /// 10,000,000 = 0.5 s.
        /// </summary>
        public long Ticks => stopwatch.ElapsedTicks;
        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => stopwatch.Elapsed;
    }
}
