/*
 * Gives the process one random number source, built lazily on first access to Instance, and
 * forwards every call to a single ThreadSafeRandom.
 */
using System;

namespace TordaLor
{
    internal sealed class SharedRandomGenerator : IRandomNumberGenerator
    {
        public static IRandomNumberGenerator Instance => lazy.Value;
        /// <summary>
        /// The default Lazy constructor is thread-safe, so concurrent first calls to Instance still
        /// create only one generator.
        /// </summary>
        private static readonly Lazy<SharedRandomGenerator> lazy = new Lazy<SharedRandomGenerator>();
        private readonly ThreadSafeRandom provider = new ThreadSafeRandom();

        public int Next(int minValue, int maxValue)
        {
            return provider.Next(minValue, maxValue);
        }

        public int Next()
        {
            return provider.Next();
        }

        public int Next(int maxValue)
        {
            return provider.Next(maxValue);
        }

        public double NextDouble()
        {
            return provider.NextDouble();
        }
    }
}
