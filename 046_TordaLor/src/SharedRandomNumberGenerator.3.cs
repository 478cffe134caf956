/*
 * Provides one process-wide instance, created lazily on first access to Instance, and passes every
 * call straight through to a ThreadSafeRandom.
 */
using System;

namespace TordaLor;

internal sealed class SharedRandomNumberGenerator : IRandomNumberGenerator
{
    private static readonly Lazy<SharedRandomNumberGenerator> InstanceField = new();
    private readonly ThreadSafeRandom rng = new();

    public static IRandomNumberGenerator Instance => InstanceField.Value;

    public int Next(int minValue, int maxValue) => rng.Next(minValue, maxValue);

    public int Next() => rng.Next();

    public int Next(int maxValue) => rng.Next(maxValue);

    public double NextDouble() => rng.NextDouble();
}
