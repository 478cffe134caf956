/*
 * Exposes one shared, lazily created generator whose methods each forward to a ThreadSafeRandom
 * instance.
 */
using System;

namespace TordaLor
{
    internal sealed class SharedRandomGenerator : IRandomNumberGenerator
    {
        private readonly ThreadSafeRandom random = new();
        /// <summary>
        /// The default Lazy mode is thread-safe and builds exactly one instance on the first read
        /// of Instance.
        /// </summary>
        private static readonly Lazy<SharedRandomGenerator> instanceSupplier = new();

        public static IRandomNumberGenerator Instance => instanceSupplier.Value;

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
