/*
 * Exposes one lazily created random source as IRandomNumberGenerator, forwarding every call to a
 * single ThreadSafeRandom shared by all callers.
 */
using System;

namespace TordaLor;

internal sealed class RandomNumberSource : IRandomNumberGenerator
{
    private readonly ThreadSafeRandom random = new();
    /// <summary>
    /// Lazy&lt;T&gt; defaults to thread-safe creation, so concurrent first reads of Instance get
    /// the same object.
    /// </summary>
    private static readonly Lazy<RandomNumberSource> LazyInstance = new(() => new RandomNumberSource());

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
