/*
 * Exposes one lazily created generator through the IRandomNumberGenerator interface, forwarding
 * each call to a single wrapped ThreadSafeRandom instance; NextFloat narrows its double result to
 * float.
 */
using System;
using TordaLor;

#nullable enable
#pragma warning disable 1591
namespace TordaLor
{
    internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
    {
        private readonly global::System.Threading.ThreadSafeRandom random = new global::System.Threading.ThreadSafeRandom();

        /// <summary>
        /// Lazy&lt;T&gt; with its default constructor builds the generator on first access to
        /// Instance and by default lets only one thread run that construction.
        /// </summary>
        private static readonly global::System.Lazy<ThreadSafeRandomGenerator> lazyInstance = new global::System.Lazy<ThreadSafeRandomGenerator>();

        public static IRandomNumberGenerator Instance
        {
            get => lazyInstance.Value;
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

        public float NextFloat()
        {
            return (float)random.NextDouble();
        }
    }
}
