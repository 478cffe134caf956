/*
 * Exposes one shared, lazily created instance that forwards every call to a ThreadSafeRandom.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// A Lazy built with no arguments uses the parameterless constructor and thread-safe
    /// initialization, so concurrent first access still creates only one instance.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> Singleton = new Lazy<ThreadSafeRandomGenerator>();
    private readonly ThreadSafeRandom Random = new ThreadSafeRandom();
    
    public static IRandomNumberGenerator Instance => Singleton.Value;
    
    public int Next(int minValue, int maxValue)
    {
        return Random.Next(minValue, maxValue);
    }

    public int Next()
    {
        return Random.Next();
    }

    public int Next(int maxValue)
    {
        return Random.Next(maxValue);
    }

    public double NextDouble()
    {
        return Random.NextDouble();
    }
}
