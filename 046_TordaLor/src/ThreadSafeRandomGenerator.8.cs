/*
 * Wraps one ThreadSafeRandom behind IRandomNumberGenerator and exposes a single lazily created
 * shared instance, with each method forwarding to the wrapped generator.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    private readonly ThreadSafeRandom random = new();

    /// <summary>
    /// Lazy in its default thread-safe mode builds the instance once, on the first read of
    /// Instance.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> InstanceHolder = new(() => new());

    public static IRandomNumberGenerator Instance => InstanceHolder.Value;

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
