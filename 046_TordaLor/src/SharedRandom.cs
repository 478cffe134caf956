/*
 * Gives one process-wide random number generator, created lazily on the first read of Instance,
 * whose methods all pass straight to a single ThreadSafeRandom.
 */
using System;

namespace TordaLor
{
    internal sealed class SharedRandom : IRandomNumberGenerator
    {
        /// <summary>
        /// Lazy built with its default constructor initializes thread-safely on first access.
        /// </summary>
        private static readonly Lazy<SharedRandom> instance = new Lazy<SharedRandom>();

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
    }
}
