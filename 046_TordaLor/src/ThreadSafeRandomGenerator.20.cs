/*
 * Exposes a ThreadSafeRandom through IRandomNumberGenerator as one lazily created shared instance,
 * passing each call straight through.
 */
using System;

namespace TordaLor
{
    internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator {
        private readonly ThreadSafeRandom random = new ThreadSafeRandom();
        /// <summary>
        /// Lazy with no factory calls the parameterless constructor on the first read of Instance,
        /// and its default mode lets only one thread run that creation.
        /// </summary>
        private static readonly Lazy<ThreadSafeRandomGenerator> lazy = new Lazy<ThreadSafeRandomGenerator>();
        public static IRandomNumberGenerator Instance => lazy.Value;
        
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
        /// Narrows the double from NextDouble to a float.
        /// </summary>
        public float NextFloat()
        {
            return (float)random.NextDouble();
        }

    }
}
