/*
 * Supplies wall-clock time and monotonic elapsed time through one shared instance, whose stopwatch
 * starts when that instance is constructed.
 */
using System;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        private readonly System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
        private static readonly IClock instance = new SystemClock();

        public static IClock Instance
        {
            get
            {
                return instance;
            }
        }

        public DateTime UtcNow
        {
            get
            {
                return DateTime.UtcNow;
            }
        }

        public DateTime Now
        {
            get
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// These are stopwatch ticks, not DateTime ticks, so divide by Frequency to get seconds;
        /// for example, 5,000,000 ticks at a frequency of 10,000,000 is 0.5 seconds.
        /// </summary>
        public long Ticks
        {
            get
            {
                return stopwatch.ElapsedTicks;
            }
        }

        public long Frequency
        {
            get
            {
                return System.Diagnostics.Stopwatch.Frequency;
            }
        }

        /// <summary>
        /// Elapsed counts from the moment the shared instance was created.
        /// </summary>
        public TimeSpan Elapsed
        {
            get
            {
                return stopwatch.Elapsed;
            }
        }
    }
}
