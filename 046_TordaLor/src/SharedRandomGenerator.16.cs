/*
 * Exposes one process-wide random generator through a static Instance created on first access,
 * with each method passing its arguments straight to a wrapped ThreadSafeRandom.
 */
using System;

namespace TordaLor
{
    internal sealed class SharedRandomGenerator : IRandomNumberGenerator
    {
        /// <summary>
        /// Lazy's default constructor uses thread-safe initialization, so concurrent first reads
        /// still share one instance.
        /// </summary>
        private static readonly Lazy<SharedRandomGenerator> DefaultInstance = new Lazy<SharedRandomGenerator>();
        private readonly ThreadSafeRandom inner = new ThreadSafeRandom();

        public static IRandomNumberGenerator Instance => DefaultInstance.Value;

        public int Next(int minValue, int maxValue)
        {
            return inner.Next(minValue, maxValue);
        }

        public int Next()
        {
            return inner.Next();
        }

        public int Next(int maxValue)
        {
            return inner.Next(maxValue);
        }

        public double NextDouble()
        {
            return inner.NextDouble();
        }
    }
}
