/*
 * Provides one shared random source, created on first use, that passes every call to a single
 * ThreadSafeRandom.
 */
using System;

namespace TordaLor
{
    internal sealed class ThreadSafeRandomSource : IRandomNumberGenerator
    {
        /// <summary>
        /// The default Lazy constructor uses the thread-safe mode, so concurrent first reads still
        /// build only one instance.
        /// </summary>
        private static readonly Lazy<ThreadSafeRandomSource> instance = new();

        public static IRandomNumberGenerator Instance => instance.Value;

        private readonly ThreadSafeRandom random = new();

        public int Next(int minValue, int maxValue) => random.Next(minValue, maxValue);

        public int Next() => random.Next();

        public int Next(int maxValue) => random.Next(maxValue);

        public double NextDouble() => random.NextDouble();

        public float NextFloat() => (float)random.NextDouble();
    }
}
