/*
 * Exposes one ThreadSafeRandom through an IRandomNumberGenerator singleton that is built only when
 * Instance is first read, and every method forwards to that shared generator.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TordaLor.Scaffolding;

namespace TordaLor
{
    internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
    {
        /// <summary>
        /// Lazy's default mode runs the constructor once, even under concurrent first access.
        /// </summary>
        private static readonly Lazy<ThreadSafeRandomGenerator> instance = new Lazy<ThreadSafeRandomGenerator>();
        
        public static IRandomNumberGenerator Instance => ThreadSafeRandomGenerator.instance.Value;

        private readonly ThreadSafeRandom random = new ThreadSafeRandom();

        public int Next(int minValue, int maxValue) => this.random.Next(minValue, maxValue);

        public int Next() => this.random.Next();

        public int Next(int maxValue) => this.random.Next(maxValue);

        public double NextDouble() => this.random.NextDouble();

        /// <summary>
        /// The cast narrows the double to float precision, so values very close to 1 round up to
        /// 1.0f.
        /// </summary>
        public float NextFloat() => (float) this.random.NextDouble();
    }
}
