/*
 * Provides wall-clock time and a monotonic stopwatch reading through IClock, with one shared
 * instance.
 */
using System;

#pragma warning disable 8765

// ReSharper disable once CheckNamespace
namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        /// <summary>
        /// Started at construction. Ticks divided by Frequency gives seconds: for example,
        /// 5,000,000 ticks at a frequency of 10,000,000 is 0.5 s.
        /// </summary>
        private readonly System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();

        public static IClock Instance { get; } = new SystemClock();

        public DateTime UtcNow => DateTime.UtcNow;
        public DateTime Now => DateTime.Now;
        public long Ticks => stopwatch.ElapsedTicks;
        public long Frequency => System.Diagnostics.Stopwatch.Frequency;
        public TimeSpan Elapsed => stopwatch.Elapsed;
    }
}
