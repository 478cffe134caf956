/*
 * Supplies one shared IClock: wall times come from DateTime, while Ticks and Elapsed come from a
 * Stopwatch started when the singleton is created.
 */
using System;
using System.Diagnostics;

namespace TordaLor
{
    internal sealed class SystemClock : IClock {
        private static readonly IClock instance = new SystemClock();
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public static IClock Instance => instance;

        public DateTime UtcNow => DateTime.UtcNow;

        public DateTime Now => DateTime.Now;

        /// <summary>
        /// These are Stopwatch ticks, not DateTime ticks; divide by Frequency for seconds, e.g.
        /// 5,000,000 ticks at 10,000,000 per second is 0.5 s.
        /// </summary>
        public long Ticks => stopwatch.ElapsedTicks;

        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => stopwatch.Elapsed;
    }
}
