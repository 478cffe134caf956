/*
 * Shares one random generator across the process: a lazily created single instance passes every
 * call straight to a ThreadSafeRandom.
 */
using System;
using TordaLor.Scaffolding;

namespace TordaLor;

internal sealed class SharedRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// Lazy&lt;T&gt; with no arguments builds the instance through its parameterless constructor on
    /// first access.
    /// </summary>
    private static readonly Lazy<SharedRandomGenerator> Rng = new();
    public static IRandomNumberGenerator Instance => Rng.Value;

    private readonly ThreadSafeRandom random = new();
    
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
