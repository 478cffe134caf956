/*
 * Exposes a process-wide random number source that forwards every call unchanged to one
 * ThreadSafeRandom instance.
 */
using System;

namespace TordaLor
{
    internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
    {
        private readonly System.Threading.ThreadSafeRandom random =
            new System.Threading.ThreadSafeRandom();

        /// <summary>
        /// Lazy&lt;T&gt; creates the generator with its parameterless constructor on the first read
        /// of Instance. Its default thread-safety mode runs that creation once, even when several
        /// threads read Instance at the same time.
        /// </summary>
        private static readonly Lazy<ThreadSafeRandomGenerator> instance =
            new Lazy<ThreadSafeRandomGenerator>();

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
    }
}
