/*
 * Passes each IRandomNumberGenerator call through to a ThreadSafeRandom, and offers a shared
 * instance created on demand.
 */
using System;

namespace TordaLor
{
    internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
    {
        private readonly ThreadSafeRandom rnd = new ThreadSafeRandom();

        /// <summary>
        /// By default Lazy is thread-safe, so the shared instance is built once, on the first read
        /// of Instance.
        /// </summary>
        private static readonly Lazy<ThreadSafeRandomGenerator> rng = new Lazy<ThreadSafeRandomGenerator>();

        public static IRandomNumberGenerator Instance => rng.Value;

        public int Next(int minValue, int maxValue) => rnd.Next(minValue, maxValue);
        public int Next() => rnd.Next();
        public int Next(int size) => rnd.Next(size);
        public double NextDouble() => rnd.NextDouble();
        public float NextFloat() => (float) rnd.NextDouble();
    }
}
