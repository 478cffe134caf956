/*
 * Gives wall-clock times and a stopwatch started when the singleton is created, so Ticks and
 * Elapsed count from that moment.
 */
using System;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        public static IClock Instance { get; } = new SystemClock();
        public DateTime UtcNow => DateTime.UtcNow;
        public DateTime Now => DateTime.Now;
        public long Ticks => ticks.ElapsedTicks;
        /// <summary>
        /// This is stopwatch ticks per second, so Ticks divided by Frequency gives seconds.
        /// </summary>
        public long Frequency => System.Diagnostics.Stopwatch.Frequency;
        public TimeSpan Elapsed => ticks.Elapsed;
        private readonly System.Diagnostics.Stopwatch ticks = System.Diagnostics.Stopwatch.StartNew();
    }
}
