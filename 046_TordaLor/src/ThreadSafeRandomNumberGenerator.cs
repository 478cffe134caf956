/*
 * Exposes a lazily created shared random number generator whose methods each delegate to a single
 * ThreadSafeRandom instance.
 */
using System;
using DynamicData;
using TordaLor.Scaffolding;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Logging;
using System.Diagnostics.CodeAnalysis;

namespace TordaLor;

internal sealed class ThreadSafeRandomNumberGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// With no factory, Lazy builds the instance through the parameterless constructor on first
    /// access to Instance, with thread-safe initialization.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomNumberGenerator> InstanceSupplier = new();

    public static IRandomNumberGenerator Instance => InstanceSupplier.Value;
    private readonly ThreadSafeRandom rng = new();

    public int Next(int minValue, int maxExclusiveValue)
    {
        return rng.Next(minValue, maxExclusiveValue);
    }

    public int Next()
    {
        return rng.Next();
    }

    public int Next(int maxExclusiveValue)
    {
        return rng.Next(maxExclusiveValue);
    }

    public double NextDouble()
    {
        return rng.NextDouble();
    }

    public float NextFloat()
    {
        // Narrows the double result to float precision.
        return (float)rng.NextDouble();
    }
}
