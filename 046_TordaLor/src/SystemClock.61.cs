/*
 * Supplies wall-clock times from DateTime and a monotonic elapsed time from a Stopwatch, through a
 * static shared instance.
 */
using System;
using System.Diagnostics;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        private static readonly IClock instance = new SystemClock();

        /// <summary>
        /// Starts when the instance is built, so Ticks and Elapsed count from then. Ticks divided
        /// by Frequency gives seconds.
        /// </summary>
        private readonly Stopwatch stopWatch = Stopwatch.StartNew();

        public static IClock Instance => instance;

        public DateTime UtcNow => DateTime.UtcNow;

        public DateTime Now => DateTime.Now;

        public long Ticks => stopWatch.ElapsedTicks;

        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => stopWatch.Elapsed;
    }
}
