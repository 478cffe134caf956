/*
 * One lazily built shared instance forwards every call unchanged to a single ThreadSafeRandom, so
 * ranges and threading behaviour are that class's.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// The default Lazy constructor creates the instance through its parameterless constructor on
    /// the first Instance read.
    /// </summary>
    private static readonly System.Lazy<ThreadSafeRandomGenerator> Lazy = new();
    private readonly ThreadSafeRandom Implementation = new();

    public static IRandomNumberGenerator Instance => Lazy.Value;

    public int Next(int minValue, int maxValue)
    {
        return Implementation.Next(minValue, maxValue);
    }
    
    public int Next()
    {
        return Implementation.Next();
    }
    
    public int Next(int maxValue)
    {
        return Implementation.Next(maxValue);
    }
    
    public double NextDouble()
    {
        return Implementation.NextDouble();
    }
}
