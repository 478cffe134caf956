/*
 * Hands out one lazily created shared instance, and that instance forwards every random-number
 * request to the single ThreadSafeRandom it owns.
 */
using System;

namespace TordaLor;

internal sealed class RandomSource : IRandomNumberGenerator
{
    public static IRandomNumberGenerator Instance => Holder.Value;

    /// <summary>
    /// The parameterless Lazy constructor builds the instance with its default constructor on the
    /// first read of Instance, and only one is ever created across threads.
    /// </summary>
    private static readonly Lazy<RandomSource> Holder = new Lazy<RandomSource>();

    private readonly ThreadSafeRandom random = new ThreadSafeRandom();

    public int Next()
    {
        return random.Next();
    }

    public int Next(int minValue, int maxValue)
    {
        return random.Next(minValue, maxValue);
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
