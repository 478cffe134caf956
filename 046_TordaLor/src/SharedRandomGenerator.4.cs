/*
 * Exposes one lazily built instance that forwards every request to a private ThreadSafeRandom,
 * adding a float variant.
 */
using System;

namespace TordaLor;

internal sealed class SharedRandomGenerator : IRandomNumberGenerator
{
    public static IRandomNumberGenerator Instance => instanceSupplier.Value;
    
    /// <summary>
    /// Lazy's default mode creates the instance once, on first access to Instance, via the
    /// parameterless constructor.
    /// </summary>
    private static readonly Lazy<SharedRandomGenerator> instanceSupplier = new();
    private readonly ThreadSafeRandom random = new();
    
    public int Next(int minValue, int maxValue) => random.Next(minValue, maxValue);
    public int Next() => random.Next();
    public int Next(int maxValue) => random.Next(maxValue);
    public double NextDouble() => random.NextDouble();
    /// <summary>
    /// Narrows the double result to single precision.
    /// </summary>
    public float NextFloat() => (float)random.NextDouble();
}
