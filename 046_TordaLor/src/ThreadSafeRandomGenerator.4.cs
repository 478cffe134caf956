/*
 * Implements the number generator interface by forwarding each call to one ThreadSafeRandom,
 * reached through a lazily created shared instance.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// Lazy's default mode is thread-safe, so concurrent first reads of Instance still create only
    /// one generator.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> InstanceSupplier = new Lazy<ThreadSafeRandomGenerator>();

    private readonly ThreadSafeRandom random = new ThreadSafeRandom();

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
        // The double from NextDouble is narrowed to float precision.
        return (float) random.NextDouble();
    }
}
