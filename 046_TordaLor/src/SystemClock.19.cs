/*
 * Supplies wall-clock times from DateTime and monotonic timing from a Stopwatch started when the
 * singleton is created.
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
        /// These are Stopwatch ticks, not DateTime ticks; divide by Frequency for seconds, e.g.
        /// 3,000,000 / 10,000,000 = 0.3 s.
        /// </summary>
        public long Ticks => stopwatch.ElapsedTicks;

        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => stopwatch.Elapsed;
    }
}
