/*
 * Gives the process one shared random source behind IRandomNumberGenerator, created on first read
 * of Instance, with every call forwarded to its ThreadSafeRandom.
 */
using System;
using System.Diagnostics;

namespace TordaLor;
internal sealed class RandomNumberGeneratorInstance : IRandomNumberGenerator
{
    public static IRandomNumberGenerator Instance => instance.Value;

    public int Next(int minValue, int maxValue) => rng.Next(minValue, maxValue);

    public int Next() => rng.Next();

    public int Next(int maxValue) => rng.Next(maxValue);

    public double NextDouble() => rng.NextDouble();

    /// <summary>
    /// Narrowing to float can round a double just below 1 up to 1.0f.
    /// </summary>
    public float NextFloat() => (float) rng.NextDouble();

    private static readonly Lazy<RandomNumberGeneratorInstance> instance = new();
    private readonly ThreadSafeRandom rng = new();
}
