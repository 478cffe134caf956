/*
 * Gives the process one shared random number source, created on first access to Instance, whose
 * methods all forward to a single ThreadSafeRandom.
 */
using System;

namespace TordaLor
{
    internal sealed class SharedRandomGenerator : IRandomNumberGenerator
    {
        /// <summary>
        /// The parameterless Lazy constructor is thread-safe by default, so concurrent first calls
        /// to Instance still yield one generator.
        /// </summary>
        private static readonly Lazy<SharedRandomGenerator> instanceSupplier = new Lazy<SharedRandomGenerator>();
        private readonly ThreadSafeRandom random = new ThreadSafeRandom();

        public static IRandomNumberGenerator Instance
        {
            get
            {
                return instanceSupplier.Value;
            }
        }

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
