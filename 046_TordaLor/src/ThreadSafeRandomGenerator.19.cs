/*
 * Hands out one lazily created shared generator that forwards every call to a single
 * ThreadSafeRandom.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    private readonly ThreadSafeRandom random = new();

    public static IRandomNumberGenerator Instance => instance.Value;

    /// <summary>
    /// The default Lazy constructor builds the instance on the first read of Instance and only
    /// once, even when several threads race.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> instance = new();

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
        // Narrows the double to float, which keeps only about seven significant digits.
        return (float)random.NextDouble();
    }
}
