/*
 * Exposes a lazily created shared random generator whose methods each forward to one
 * ThreadSafeRandom instance.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomNumberGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// The default Lazy constructor builds the instance through its parameterless constructor on
    /// first Instance access, with thread-safe initialization.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomNumberGenerator> Lazy = new Lazy<ThreadSafeRandomNumberGenerator>();

    private readonly ThreadSafeRandom random = new ThreadSafeRandom();

    public static IRandomNumberGenerator Instance => Lazy.Value;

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
