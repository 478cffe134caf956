/*
 * Exposes one lazily built generator whose methods all forward to a ThreadSafeRandom instance.
 */
using System;
using TordaLor.Services;

namespace TordaLor;

/// <inheritdoc />
internal sealed class RandomNumberGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// The first read constructs the instance, and the default Lazy mode lets only one thread build
    /// it.
    /// </summary>
    public static IRandomNumberGenerator Instance => lazy.Value;
    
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
        
    private static readonly Lazy<RandomNumberGenerator> lazy = new();
}
