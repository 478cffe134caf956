/*
 * Gives the whole process one random number generator through Instance, and every method hands its
 * call straight to a single ThreadSafeRandom.
 */
using System;

namespace TordaLor
{
    internal sealed class SharedRandomGenerator : IRandomNumberGenerator
    {
        private readonly ThreadSafeRandom random = new();
        /// <summary>
        /// Lazy builds the instance with the parameterless constructor the first time Instance is
        /// read, and its default mode creates only one even under concurrent access.
        /// </summary>
        private static readonly Lazy<SharedRandomGenerator> SafeInstance = new Lazy<SharedRandomGenerator>();
        public static IRandomNumberGenerator Instance => SafeInstance.Value;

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
