/*
 * Gives wall-clock time from DateTime and elapsed time from a Stopwatch that starts when the
 * shared instance is created.
 */
using System;
using System.Diagnostics;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        public static IClock Instance { get; } = new SystemClock();

        private readonly Stopwatch instanceClock = Stopwatch.StartNew();

        public DateTime UtcNow => DateTime.UtcNow;

        public DateTime Now => DateTime.Now;

        /// <summary>
        /// These are raw Stopwatch ticks, so divide by Frequency to get seconds.
        /// </summary>
        public long Ticks => instanceClock.ElapsedTicks;

        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => instanceClock.Elapsed;
    }
}
