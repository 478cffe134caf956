/*
 * Exposes one lazily created generator whose methods pass straight through to a single
 * ThreadSafeRandom, with NextFloat narrowing its double result to float.
 */
using System;

namespace TordaLor
{
    internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
    {
        /// <summary>
        /// A Lazy&lt;T&gt; built without arguments creates the instance through its parameterless
        /// constructor on the first Instance access, with thread-safe initialization.
        /// </summary>
        private static readonly Lazy<ThreadSafeRandomGenerator> instance = new Lazy<ThreadSafeRandomGenerator>();
        private readonly ThreadSafeRandom random = new ThreadSafeRandom();
        public static IRandomNumberGenerator Instance => instance.Value;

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
            return (float)random.NextDouble();
        }
    }
}
