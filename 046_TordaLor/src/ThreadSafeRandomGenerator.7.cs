/*
 * Exposes one lazily created, shared ThreadSafeRandom behind IRandomNumberGenerator, passing each
 * call straight to it.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// Lazy builds the instance with its parameterless constructor on first read of Instance, and
    /// by default only one instance is ever published.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> InstanceValue = new();
    private readonly ThreadSafeRandom randomGenerator = new();

    public static IRandomNumberGenerator Instance => InstanceValue.Value;

    public int Next(int minValue, int maxValue)
    {
        return randomGenerator.Next(minValue, maxValue);
    }

    public int Next()
    {
        return randomGenerator.Next();
    }

    public int Next(int maxValue)
    {
        return randomGenerator.Next(maxValue);
    }

    public double NextDouble()
    {
        return randomGenerator.NextDouble();
    }

    public float NextFloat()
    {
        // Narrows the double result to float, dropping precision.
        return (float)randomGenerator.NextDouble();
    }
}
