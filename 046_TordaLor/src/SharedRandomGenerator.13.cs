/*
 * Wraps one ThreadSafeRandom behind a lazily created process-wide instance and forwards each call
 * to it unchanged.
 */
using System;

namespace TordaLor;

/// <summary>
/// Represents a thread-safe random number generator.
/// </summary>
internal sealed class SharedRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// A default Lazy uses the parameterless constructor in thread-safe mode, so only one instance
    /// is ever created.
    /// </summary>
    private static readonly Lazy<SharedRandomGenerator> LazyInstance = new();

    private readonly ThreadSafeRandom random = new();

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
