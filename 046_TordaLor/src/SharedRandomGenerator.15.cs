/*
 * Gives one process-wide generator, built on first read of Instance, that forwards every call to a
 * ThreadSafeRandom.
 */
using System;

namespace TordaLor;

internal sealed class SharedRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// Lazy's default mode is thread-safe, so concurrent first reads still create only one
    /// instance.
    /// </summary>
    private static readonly Lazy<SharedRandomGenerator> LazyInstance = new Lazy<SharedRandomGenerator>();

    private readonly ThreadSafeRandom random = new ThreadSafeRandom();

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
}
