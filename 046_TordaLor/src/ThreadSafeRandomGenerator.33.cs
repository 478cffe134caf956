/*
 * Shares one lazily created generator whose methods each forward to a ThreadSafeRandom.
 */
using System;
using TordaLor.Scaffolding;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// The default Lazy mode runs the parameterless constructor once, even when several threads
    /// read Instance together.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> instance = new Lazy<ThreadSafeRandomGenerator>();
    private readonly ThreadSafeRandom random = new ThreadSafeRandom();

    public static IRandomNumberGenerator Instance => instance.Value;

    public int Next(int minValue, int maxValue) => random.Next(minValue, maxValue);

    public int Next() => random.Next();

    public int Next(int maxValue) => random.Next(maxValue);

    public double NextDouble() => random.NextDouble();
}
