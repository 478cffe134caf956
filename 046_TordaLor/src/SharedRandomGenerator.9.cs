/*
 * Shared random number source that forwards every call to one ThreadSafeRandom, created lazily on
 * first access to Instance.
 */
using TordaLor;
using System;

namespace TordaLor;

internal sealed class SharedRandomGenerator : IRandomNumberGenerator
{
    private readonly ThreadSafeRandom random = new ThreadSafeRandom();
    /// <summary>
    /// Lazy's default mode is thread-safe, so concurrent first reads of Instance get the same
    /// object.
    /// </summary>
    private static readonly Lazy<SharedRandomGenerator> instance = new Lazy<SharedRandomGenerator>();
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
