/*
 * Serves one lazily built shared instance that passes each call to a single ThreadSafeRandom and
 * adds a float variant.
 */
using System;

namespace TordaLor;

internal sealed class RandomNumberGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// The parameterless Lazy builds the generator with its default constructor on first access to
    /// Instance.
    /// </summary>
    private static readonly Lazy<RandomNumberGenerator> InstanceSupplier = new();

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
    /// Narrows the double result to single precision.
    /// </summary>
    public float NextFloat()
    {
        return (float) random.NextDouble();
    }
}
