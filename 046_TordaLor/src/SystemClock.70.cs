/*
 * Supplies wall-clock time from DateTime and elapsed time from one Stopwatch that starts when the
 * shared instance is built.
 */
using System;
using System.Diagnostics;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        private readonly Stopwatch clockStopwatch = Stopwatch.StartNew();
        private static readonly IClock DefaultInstance = new SystemClock();

        public static IClock Instance => DefaultInstance;
        
        public DateTime UtcNow => DateTime.UtcNow;
        
        public DateTime Now => DateTime.Now;

        /// <summary>
        /// These are Stopwatch ticks, not DateTime ticks: 5,000,000 at a Frequency of 10,000,000
        /// means 0.5 seconds.
        /// </summary>
        public long Ticks => clockStopwatch.ElapsedTicks;

        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => clockStopwatch.Elapsed;
    }
}
