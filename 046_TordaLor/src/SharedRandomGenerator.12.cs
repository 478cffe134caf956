/*
 * Provides one process-wide random number source, created on first access to Instance through
 * Lazy, which by default builds it only once even under concurrent access; every method forwards
 * to a single ThreadSafeRandom.
 */
using System;

namespace TordaLor
{
    internal sealed class SharedRandomGenerator : IRandomNumberGenerator
    {
        private static readonly Lazy<SharedRandomGenerator> instance = new Lazy<SharedRandomGenerator>();

        private readonly ThreadSafeRandom threadSafeRandom = new ThreadSafeRandom();

        public static IRandomNumberGenerator Instance => instance.Value;

        public int Next(int minValue, int maxValue) => threadSafeRandom.Next(minValue, maxValue);

        public int Next() => threadSafeRandom.Next();

        public int Next(int maxValue) => threadSafeRandom.Next(maxValue);

        public double NextDouble() => threadSafeRandom.NextDouble();
    }
}
