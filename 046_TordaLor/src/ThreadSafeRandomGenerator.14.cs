/*
 * Exposes a lazily created shared instance whose methods all forward to one ThreadSafeRandom.
 */
using System;
using TordaLor.Services;

namespace TordaLor
{
    internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
    {
        /// <summary>
        /// The default Lazy constructor builds the instance on first access to Instance and, in its
        /// default mode, creates only one even under concurrent first calls.
        /// </summary>
        private static readonly Lazy<ThreadSafeRandomGenerator> InstanceSupplier = new Lazy<ThreadSafeRandomGenerator>();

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

        public float NextFloat()
        {
            // The double result is narrowed to float precision.
            return (float)random.NextDouble();
        }
    }
}
