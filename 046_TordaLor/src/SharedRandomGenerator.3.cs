/*
 * Exposes one process-wide random number source whose methods all forward to a single
 * ThreadSafeRandom, with NextFloat narrowing NextDouble's result to float.
 */
using System;

#pragma warning disable 8765

// ReSharper disable once CheckNamespace
namespace TordaLor
{
    internal sealed class SharedRandomGenerator : IRandomNumberGenerator
    {
        /// <summary>
        /// Lazy's default mode creates the instance once, on the first read of Instance, even under
        /// concurrent first access.
        /// </summary>
        private static readonly Lazy<SharedRandomGenerator> instance = new Lazy<SharedRandomGenerator>();

        private readonly ThreadSafeRandom threadSafeRandom = new ThreadSafeRandom();

        public static IRandomNumberGenerator Instance => instance.Value;

        public int Next(int minValue, int maxValue) => threadSafeRandom.Next(minValue, maxValue);

        public int Next() => threadSafeRandom.Next();

        public int Next(int maxValue) => threadSafeRandom.Next(maxValue);

        public double NextDouble() => threadSafeRandom.NextDouble();

        public float NextFloat() => (float) threadSafeRandom.NextDouble();
    }
}
