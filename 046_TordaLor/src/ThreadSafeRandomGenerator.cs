/*
 * Exposes one lazily created shared generator that forwards each request to a ThreadSafeRandom
 * instance.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    private readonly ThreadSafeRandom random = new();
    /// <summary>
    /// Lazy&lt;T&gt; built without a factory calls the parameterless constructor on first access to
    /// Instance, thread-safe by default.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> instance = new();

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

    public float NextFloat()
    {
        // Narrows the double result to float, so precision is lost.
        return (float)random.NextDouble();
    }
}
