/*
 * Exposes one shared generator that passes every call to a single ThreadSafeRandom instance,
 * converting only in NextFloat.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    private readonly ThreadSafeRandom random = new();
    /// <summary>
    /// Built on first access to Instance through the parameterless constructor; Lazy's default mode
    /// creates it once even under concurrent first calls.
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
        // Narrows the double result to float precision.
        return (float)random.NextDouble();
    }
}
