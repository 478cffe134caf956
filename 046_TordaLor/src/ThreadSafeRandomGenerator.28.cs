/*
 * Adapts a ThreadSafeRandom to IRandomNumberGenerator and shares one lazily created instance.
 */
using System;

namespace TordaLor
{
    internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
    {
        /// <summary>
        /// The default Lazy mode is thread-safe, so the instance is built once, on the first read
        /// of Instance.
        /// </summary>
        private static readonly Lazy<ThreadSafeRandomGenerator> InstanceSupplier = new Lazy<ThreadSafeRandomGenerator>();

        public static IRandomNumberGenerator Instance => InstanceSupplier.Value;
        
        private readonly ThreadSafeRandom random = new ThreadSafeRandom();

        public int Next(int minValue, int maxValue) => random.Next(minValue, maxValue);

        public int Next() => random.Next();

        public int Next(int maxValue) => random.Next(maxValue);

        public double NextDouble() => random.NextDouble();
    }
}
