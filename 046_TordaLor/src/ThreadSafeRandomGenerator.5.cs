/*
 * Exposes a lazily created shared instance that forwards every number request to its single
 * ThreadSafeRandom field.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// Lazy with no arguments builds the instance on first access, using thread-safe initialization
    /// by default.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> instance = new();
    public static IRandomNumberGenerator Instance => instance.Value;

    private readonly ThreadSafeRandom random = new();

    public int Next(int min, int max)
    {
        return random.Next(min, max);
    }

    public int Next()
    {
        return random.Next();
    }

    public int Next(int max)
    {
        return random.Next(max);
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
