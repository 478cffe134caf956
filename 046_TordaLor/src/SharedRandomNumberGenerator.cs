/*
 * Provides one process-wide random number source: a lazily created singleton that forwards every
 * call to a single ThreadSafeRandom.
 */
using System;

namespace TordaLor
{
    internal sealed class SharedRandomNumberGenerator : IRandomNumberGenerator
    {
        /// <summary>
        /// Lazy's default mode is thread-safe, so concurrent first reads of Instance still create
        /// one object.
        /// </summary>
        private static readonly Lazy<SharedRandomNumberGenerator> EncryptionRandomInstance = new Lazy<SharedRandomNumberGenerator>(() => new SharedRandomNumberGenerator());

        private readonly ThreadSafeRandom Random = new ThreadSafeRandom();

        public static IRandomNumberGenerator Instance => EncryptionRandomInstance.Value;

        public int Next(int minValue, int maxValue) => Random.Next(minValue, maxValue);

        public int Next() => Random.Next();

        public int Next(int maxValue) => Random.Next(maxValue);

        public double NextDouble() => Random.NextDouble();

        public float NextFloat() => (float)Random.NextDouble();
    }
}
