/*
 * Supplies wall-clock times from DateTime and elapsed time from a stopwatch started when each
 * instance is constructed, with Instance as one shared instance.
 */
using System;
using System.Diagnostics;
using TordaLor.Services;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        private static readonly IClock InstanceValue = new SystemClock();

        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public static IClock Instance => InstanceValue;

        public DateTime UtcNow => DateTime.UtcNow;

        public DateTime Now => DateTime.Now;

        public long Ticks => stopwatch.ElapsedTicks;

        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => stopwatch.Elapsed;
    }
}
