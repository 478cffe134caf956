/*
 * Gives wall-clock time and a monotonic uptime measured from when the shared instance was created.
 */
using System;
using System.Diagnostics;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        private readonly Stopwatch uptimeWatch = Stopwatch.StartNew();

        public static IClock Instance { get; } = new SystemClock();

        public DateTime UtcNow => DateTime.UtcNow;

        public DateTime Now => DateTime.Now;

        /// <summary>
        /// These are Stopwatch ticks, so divide by Frequency to get seconds: 30,000,000 ticks at
        /// 10,000,000 per second is 3 s.
        /// </summary>
        public long Ticks => uptimeWatch.ElapsedTicks;

        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => uptimeWatch.Elapsed;
    }
}
