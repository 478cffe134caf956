/*
 * Exposes one lazily created shared generator that forwards each call to a single
 * ThreadSafeRandom, with NextFloat narrowing the double result.
 */
using System;

namespace TordaLor
{
    internal sealed class ThreadSafeRandomSource : IRandomNumberGenerator
    {
        /// <summary>
        /// The default Lazy mode builds the instance once with the parameterless constructor, even
        /// when several threads first read Instance at the same time.
        /// </summary>
        private static readonly Lazy<ThreadSafeRandomSource> InstanceSupplier = new Lazy<ThreadSafeRandomSource>();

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
            // Narrowing to float keeps only about seven significant digits of the double.
            return (float)random.NextDouble();
        }
    }
}
