/*
 * Offers one lazily created shared generator, and every call passes straight through to a single
 * ThreadSafeRandom.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    private readonly ThreadSafeRandom random = new ThreadSafeRandom();
    /// <summary>
    /// In its default mode, Lazy creates the instance only once, even when several threads ask for
    /// it at the same time.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> instance = new Lazy<ThreadSafeRandomGenerator>();

    public static IRandomNumberGenerator Instance => instance.Value;

    public int Next(int minValue, int maxValue) => random.Next(minValue, maxValue);
    public int Next() => random.Next();
    public int Next(int maxValue) => random.Next(maxValue);
    public double NextDouble() => random.NextDouble();
}
