/*
 * Wraps one ThreadSafeRandom behind IRandomNumberGenerator and shares a single lazily created
 * instance through Instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    public ThreadSafeRandomGenerator() { }
    /// <summary>
    /// Lazy&lt;T&gt; builds the value with the public parameterless constructor and, by default,
    /// creates it once even when threads race.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> LazyInstance = new();

    private readonly ThreadSafeRandom random = new();

    public static IRandomNumberGenerator Instance => LazyInstance.Value;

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
        // Narrowing to float can round values close to 1 up to exactly 1.0f.
        return (float)random.NextDouble();
    }
}
