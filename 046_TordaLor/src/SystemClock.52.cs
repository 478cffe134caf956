/*
 * Gives wall-clock times from DateTime and monotonic elapsed time from a Stopwatch started at
 * construction.
 */
using System;
using System.Diagnostics;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();
        
        public static IClock Instance { get; } = new SystemClock();

        public DateTime UtcNow => DateTime.UtcNow;
        public DateTime Now => DateTime.Now;

        /// <summary>
        /// Ticks are Stopwatch units, so divide by Frequency to get seconds.
        /// </summary>
        public long Ticks => stopwatch.ElapsedTicks;
        public long Frequency => Stopwatch.Frequency;
        public TimeSpan Elapsed => stopwatch.Elapsed;
    }
}
