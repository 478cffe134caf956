/*
 * Lazily creates one shared instance and forwards every IRandomNumberGenerator call to a single
 * ThreadSafeRandom, so callers reach the same generator through Instance.
 */
using System;

namespace TordaLor;

internal sealed class RandomNumberSource : IRandomNumberGenerator
{
    private static readonly Lazy<RandomNumberSource> RandomInstance = new Lazy<RandomNumberSource>();

    private readonly ThreadSafeRandom random = new ThreadSafeRandom();

    public static IRandomNumberGenerator Instance => RandomInstance.Value;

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
        // Narrows the double to float, and rounding can turn values just below 1.0 into exactly
        // 1.0f.
        return (float) random.NextDouble();
    }
}
