/*
 * Reports wall-clock time, plus Stopwatch-based elapsed time counted from when the clock is
 * constructed.
 */
using System;
using System.Diagnostics;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        public SystemClock()
        {
        }
        public DateTime UtcNow => DateTime.UtcNow;
        public DateTime Now => DateTime.Now;

        /// <summary>
        /// Ticks are Stopwatch ticks, so divide by Frequency to get seconds: 5,000,000 ticks at a
        /// Frequency of 10,000,000 is 0.5 s.
        /// </summary>
        public long Ticks => Stopwatch.ElapsedTicks;
        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => Stopwatch.Elapsed;

        /// <summary>
        /// Field initializers run before the constructor body, so timing starts at construction.
        /// </summary>
        private readonly Stopwatch Stopwatch = Stopwatch.StartNew();
        public static IClock Instance { get; } = new SystemClock();
    }
}
