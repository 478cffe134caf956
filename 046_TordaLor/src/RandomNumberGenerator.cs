/*
 * Exposes one lazily created shared generator that forwards each call to a single
 * ThreadSafeRandom, adding only a float variant.
 */
using System;
using JetBrains.Annotations;

namespace TordaLor;

internal sealed class RandomNumberGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// The default Lazy mode builds the instance on first read of Instance, once even when threads
    /// race.
    /// </summary>
    private static readonly Lazy<RandomNumberGenerator> LazyInstance = new Lazy<RandomNumberGenerator>();

    private readonly ThreadSafeRandom random = new ThreadSafeRandom();

    public static IRandomNumberGenerator Instance => LazyInstance.Value;

    public int Next(int minValue, int maxValue) => random.Next(minValue, maxValue);

    public int Next() => random.Next();

    public int Next(int maxValue) => random.Next(maxValue);

    public double NextDouble() => random.NextDouble();

    /// <summary>
    /// Narrowing can round a double just below 1 up to 1.0f.
    /// </summary>
    public float NextFloat() => (float) random.NextDouble();
}
