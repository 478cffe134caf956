/*
 * Reports wall-clock time through DateTime and monotonic elapsed time through one Stopwatch, all
 * reached through a single shared instance.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using TordaLor.Scaffolding;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        public static IClock Instance { get; } = new SystemClock();
        
        /// <summary>
        /// Started when the instance is built, so Ticks and Elapsed count from the singleton's
        /// creation.
        /// </summary>
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public DateTime UtcNow => DateTime.UtcNow;

        public DateTime Now => DateTime.Now;

        /// <summary>
        /// These are Stopwatch ticks, so divide by Frequency for seconds: 5,000,000 ticks at
        /// 10,000,000 per second is 0.5 s.
        /// </summary>
        public long Ticks => this.stopwatch.ElapsedTicks;

        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => this.stopwatch.Elapsed;
    }
}
