/*
 * Exposes one lazily created shared generator whose methods all forward to a single
 * ThreadSafeRandom instance.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// The parameterless Lazy constructor is thread-safe, so concurrent first reads of Instance
    /// still create only one generator.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> InstanceSupplier = new();

    private readonly ThreadSafeRandom random = new();

    public static IRandomNumberGenerator Instance => InstanceSupplier.Value;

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
        // The double from NextDouble is narrowed to float.
        return (float) random.NextDouble();
    }
}
