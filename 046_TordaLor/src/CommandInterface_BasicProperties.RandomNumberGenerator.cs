/*
 * Gives out one lazily created shared generator through Instance. Each of its four methods passes
 * its arguments unchanged to a single private ThreadSafeRandom and returns that result.
 */
using System;

namespace TordaLor
{
    internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
    {
        /// <summary>
        /// Built once, by the parameterless constructor, on the first read of Instance.
        /// </summary>
        private static readonly Lazy<ThreadSafeRandomGenerator> instanceFactory = new Lazy<ThreadSafeRandomGenerator>();

        public static IRandomNumberGenerator Instance => instanceFactory.Value;

        private readonly ThreadSafeRandom random = new ThreadSafeRandom();

        public int Next(int a, int b)
        {
            return random.Next(a, b);
        }

        public int Next()
        {
            return random.Next();
        }

        public int Next(int max)
        {
            return random.Next(max);
        }

        public double NextDouble()
        {
            return random.NextDouble();
        }
    }
}
