/*
 * Exposes a ThreadSafeRandom through IRandomNumberGenerator, with one shared instance created
 * lazily on first access.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomNumberGenerator : IRandomNumberGenerator
{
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

    /// <summary>
    /// Narrows the double from NextDouble to float.
    /// </summary>
    public float NextFloat()
    {
        return (float)random.NextDouble();
    }

    private readonly ThreadSafeRandom random = new ThreadSafeRandom();

    /// <summary>
    /// By default Lazy runs the parameterless constructor once, with thread-safe publication, so
    /// concurrent first calls get the same instance.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomNumberGenerator> instance = new Lazy<ThreadSafeRandomNumberGenerator>();
}
