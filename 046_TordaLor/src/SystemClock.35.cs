/*
 * Provides wall-clock readings and a monotonic elapsed-time source through one shared instance,
 * whose stopwatch starts when that instance is created, so Ticks and Elapsed count from then.
 */
using System;
using TordaLor;

#nullable enable
#pragma warning disable 1591
namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        private readonly System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
        
        private static readonly IClock instance = new SystemClock();

        public static IClock Instance
        {
            get => instance;
        }

        public DateTime UtcNow
        {
            get => global::System.DateTime.UtcNow;
        }

        public DateTime Now
        {
            get => global::System.DateTime.Now;
        }

        /// <summary>
        /// Raw stopwatch ticks; divide by Frequency for seconds, e.g. 5,000,000 ticks at 10,000,000
        /// per second is 0.5 s.
        /// </summary>
        public long Ticks
        {
            get => stopwatch.ElapsedTicks;
        }

        public long Frequency
        {
            get => global::System.Diagnostics.Stopwatch.Frequency;
        }

        public TimeSpan Elapsed
        {
            get => stopwatch.Elapsed;
        }
    }
}
