/*
 * Exposes one lazily created shared generator that forwards each call to a ThreadSafeRandom it
 * owns.
 */
using System;

namespace TordaLor
{
    internal sealed class RandomNumberGenerator : IRandomNumberGenerator
    {
        /// <summary>
        /// The instance is built with its parameterless constructor on the first read of Instance,
        /// using Lazy's default thread-safe mode.
        /// </summary>
        private static readonly Lazy<RandomNumberGenerator> InstanceSupplier = new Lazy<RandomNumberGenerator>();

        private readonly ThreadSafeRandom random = new ThreadSafeRandom();

        public static IRandomNumberGenerator Instance => InstanceSupplier.Value;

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
