/*
 * Exposes one lazily created generator as an IRandomNumberGenerator and passes every call to a
 * ThreadSafeRandom instance.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// Lazy in its default mode builds the instance once, on the first Instance access, even when
    /// threads race.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> InstanceSupplier = new();

    private readonly ThreadSafeRandom random = new();

    public static IRandomNumberGenerator Instance => InstanceSupplier.Value;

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

    /// <summary>
    /// Narrows NextDouble to float with a cast, so any precision beyond what a float holds is
    /// dropped.
    /// </summary>
    public float NextFloat()
    {
        return (float) random.NextDouble();
    }
}
