/*
 * Provides one lazily created shared generator that forwards every call unchanged to a
 * ThreadSafeRandom behind the IRandomNumberGenerator interface.
 */
using System;

namespace TordaLor;

internal sealed class SystemRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// The parameterless Lazy constructor is thread-safe, so concurrent first reads of Instance get
    /// one object.
    /// </summary>
    private static readonly Lazy<SystemRandomGenerator> instance = new Lazy<SystemRandomGenerator>();

    private readonly ThreadSafeRandom random = new ThreadSafeRandom();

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
}
