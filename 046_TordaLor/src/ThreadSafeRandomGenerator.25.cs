/*
 * Provides one lazily created, process-wide generator whose methods all delegate to a single
 * ThreadSafeRandom instance.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// The parameterless Lazy builds the generator with its default constructor on first access to
    /// Instance, and only once even under concurrent access.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> LazyInstance = new();

    private readonly ThreadSafeRandom _random = new();

    public static IRandomNumberGenerator Instance => LazyInstance.Value;

    public int Next(int minValue, int maxValue)
    {
        return _random.Next(minValue, maxValue);
    }

    public int Next()
    {
        return _random.Next();
    }

    public int Next(int maxValue)
    {
        return _random.Next(maxValue);
    }

    public double NextDouble()
    {
        return _random.NextDouble();
    }

    public float NextFloat()
    {
        // Narrows the double result to float.
        return (float)_random.NextDouble();
    }
}
