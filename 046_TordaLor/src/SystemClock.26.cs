/*
 * Supplies clock readings: current times come from DateTime, and elapsed time comes from a
 * stopwatch that starts when the instance is built.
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
        /// These are raw stopwatch ticks; dividing them by Frequency gives seconds.
        /// </summary>
        public long Ticks => stopwatch.ElapsedTicks;

        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => stopwatch.Elapsed;
    }
}
