/*
 * Supplies wall-clock times and a monotonic elapsed-time counter from one shared instance whose
 * stopwatch starts when that instance is created.
 */
using System;
using System.Diagnostics;

namespace TordaLor
{
    internal sealed class Clock : IClock
    {
        public static IClock Instance { get; } = new Clock();

        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public DateTime UtcNow => DateTime.UtcNow;

        public DateTime Now => DateTime.Now;

        /// <summary>
        /// These are raw stopwatch ticks; divide them by Frequency to get seconds.
        /// </summary>
        public long Ticks => stopwatch.ElapsedTicks;

        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => stopwatch.Elapsed;
    }
}
