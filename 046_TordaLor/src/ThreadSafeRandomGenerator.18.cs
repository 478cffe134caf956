/*
 * Wraps a ThreadSafeRandom behind IRandomNumberGenerator and exposes one lazily created shared
 * instance.
 */
using System;

namespace TordaLor
{
    internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
    {
        public static IRandomNumberGenerator Instance => instance.Value;
        /// <summary>
        /// The default Lazy constructor is thread-safe, so concurrent first reads still create only
        /// one generator.
        /// </summary>
        private static readonly Lazy<ThreadSafeRandomGenerator> instance = new();

        private readonly ThreadSafeRandom random = new();

        public int Next(int minimum, int maximum) => random.Next(minimum, maximum);
        public int Next() => random.Next();
        public int Next(int maxValue) => random.Next(maxValue);

        public double NextDouble() => random.NextDouble();
        /// <summary>
        /// The double is narrowed to float, so some precision is lost.
        /// </summary>
        public float NextFloat() => (float)random.NextDouble();
    }
}
