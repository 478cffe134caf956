/*
 * Offers one process-wide random source through the IRandomNumberGenerator interface. Every call
 * delegates to a single ThreadSafeRandom, and the instance is created lazily on first access to
 * Instance.
 */
using System;

namespace TordaLor
{
    internal sealed class SharedRandomGenerator : IRandomNumberGenerator
    {
        /// <summary>
        /// The default Lazy constructor is thread-safe, so concurrent first calls still share one
        /// instance.
        /// </summary>
        private static readonly Lazy<SharedRandomGenerator> instance = new Lazy<SharedRandomGenerator>();

        private readonly ThreadSafeRandom random = new ThreadSafeRandom();

        public static IRandomNumberGenerator Instance => instance.Value;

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

        /// <summary>
        /// Narrows the NextDouble result to float.
        /// </summary>
        public float NextFloat()
        {
            return (float)random.NextDouble();
        }
    }
}
