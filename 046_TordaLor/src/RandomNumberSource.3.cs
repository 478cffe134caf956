/*
 * A single process-wide random source, created lazily on first access to Instance, forwards each
 * call to one ThreadSafeRandom shared by all callers.
 */
using System;

namespace TordaLor;

internal sealed class RandomNumberSource : IRandomNumberGenerator
{
    public static IRandomNumberGenerator Instance => instance.Value;

    /// <summary>
    /// The parameterless Lazy constructor makes creation thread-safe, so only one instance is ever
    /// built.
    /// </summary>
    private static readonly Lazy<RandomNumberSource> instance = new();

    private readonly Random random = new ThreadSafeRandom();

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
