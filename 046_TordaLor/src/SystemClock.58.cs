/*
 * Shared clock: wall-clock times come from DateTime, while Ticks and Elapsed count from when the
 * single instance was built.
 */
using System;
using System.Diagnostics;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        private static readonly IClock instance = new SystemClock();

        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public static IClock Instance => instance;

        public DateTime UtcNow => DateTime.UtcNow;

        public DateTime Now => DateTime.Now;

        /// <summary>
        /// Ticks are in Stopwatch units; dividing by Frequency gives seconds.
        /// </summary>
        public long Ticks => stopwatch.ElapsedTicks;

        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => stopwatch.Elapsed;
    }
}
