/*
 * Wraps one ThreadSafeRandom behind IRandomNumberGenerator and shares a single lazily created
 * instance through Instance, with every method forwarding to that generator.
 */
using System;
using System.Diagnostics.CodeAnalysis;

// ReSharper disable once CheckNamespace
namespace TordaLor;

internal sealed class SharedRandomNumberGenerator : IRandomNumberGenerator
{
    public static IRandomNumberGenerator Instance => Lazy.Value;
    private readonly ThreadSafeRandom random = new ThreadSafeRandom();
    private static readonly Lazy<SharedRandomNumberGenerator> Lazy = new Lazy<SharedRandomNumberGenerator>();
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

    public float NextFloat()
    {
        // The double from NextDouble is narrowed to float, so a value just below 1.0 can round up
        // to exactly 1.0f.
        return (float)random.NextDouble();
    }
}
