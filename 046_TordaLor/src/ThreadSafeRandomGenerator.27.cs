/*
 * Exposes one lazily created shared random generator, with every method forwarding to a single
 * ThreadSafeRandom.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    public static IRandomNumberGenerator Instance => instance.Value;

    private readonly ThreadSafeRandom random = new();
    
    /// <summary>
    /// Lazy's default mode creates the instance thread-safely on the first read of Instance, using
    /// the parameterless constructor.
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
}
