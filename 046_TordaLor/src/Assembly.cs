/*
 * Supplies shared clock and random-number implementations behind the IClock and
 * IRandomNumberGenerator interfaces, each reached through a static Instance.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using ReactiveUI;
using DynamicData;
using Meziantou.Framework;
using TordaLor.Scaffolding;
using TordaLor.Native;
using TordaLor.Reporting;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        public static IClock Instance { get; } = new SystemClock();

        public DateTime UtcNow => DateTime.UtcNow;

        public DateTime Now => DateTime.Now;

        /// <summary>
        /// Raw stopwatch ticks since this clock was constructed; divide by Frequency for seconds,
        /// e.g. 5,000,000 ticks at a Frequency of 10,000,000 is 0.5 s.
        /// </summary>
        public long Ticks => stopwatch.ElapsedTicks;

        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => stopwatch.Elapsed;

        /// <summary>
        /// Started at construction, so Ticks and Elapsed count from when this instance was created.
        /// </summary>
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();
    }

    internal sealed class RandomNumberSource : IRandomNumberGenerator
    {
        /// <summary>
        /// Creates the source on the first read of Instance, using Lazy's default thread-safe
        /// initialization.
        /// </summary>
        private static readonly Lazy<RandomNumberSource> instance = new();

        public static IRandomNumberGenerator Instance => instance.Value;
        
        private readonly System.Threading.ThreadSafeRandom rng = new();

        public int Next(int minValue, int maxValue) => rng.Next(minValue, maxValue);

        public int Next() => rng.Next();

        public int Next(int maxValue) => rng.Next(maxValue);

        public double NextDouble() => rng.NextDouble();

        /// <summary>
        /// Narrows the double to float, dropping precision.
        /// </summary>
        public float NextFloat() => (float)rng.NextDouble();
    }
}
