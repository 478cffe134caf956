/*
 * Supplies singleton adapters reached through static Instance properties: SystemClock gives
 * wall-clock time from DateTime and monotonic timing from a Stopwatch, and ThreadSafeRandomSource
 * forwards every random-number call to a ThreadSafeRandom.
 */
using System;
using System.Diagnostics;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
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
        /// Raw Stopwatch ticks since this instance was created; divide by Frequency for seconds, so
        /// 5,000,000 ticks at a frequency of 10,000,000 is half a second.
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
                return Stopwatch.Frequency;
            }
        }

        public TimeSpan Elapsed
        {
            get
            {
                return stopwatch.Elapsed;
            }
        }

        /// <summary>
        /// Started at construction, so Ticks and Elapsed count from when the clock was created, not
        /// from process start.
        /// </summary>
        private readonly Stopwatch stopwatch=Stopwatch.StartNew();

        public SystemClock()
        {
        }

        private static readonly IClock instance=new SystemClock();
    }

    internal sealed class ThreadSafeRandomSource : IRandomNumberGenerator
    {
        public static IRandomNumberGenerator Instance
        {
            get
            {
                return lazyInstance.Value;
            }
        }

        public int Next(int minValue, int maxValue)
        {
            return random.Next(minValue, maxValue);
        }

        public int Next()
        {
            return random.Next();
        }

        public int Next(int maxValue)
        {
            return random.Next(maxValue);
        }

        public double NextDouble()
        {
            return random.NextDouble();
        }

        public float NextFloat()
        {
            // Narrows NextDouble's result to single precision.
            return (float)random.NextDouble();
        }

        private readonly ThreadSafeRandom random=new ThreadSafeRandom();

        public ThreadSafeRandomSource()
        {
        }

        /// <summary>
        /// Lazy in its default mode creates the source on first Instance access and lets only one
        /// thread run the constructor.
        /// </summary>
        private static readonly Lazy<ThreadSafeRandomSource> lazyInstance=new Lazy<ThreadSafeRandomSource>();
    }
}
