/*
 * Implements IRandomNumberGenerator by forwarding each call to one ThreadSafeRandom. The shared
 * Instance is created lazily on first access.
 */
using TordaLor.Services;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    private readonly ThreadSafeRandom random = new();

    /// <summary>
    /// Lazy's default mode builds the instance only once, even if several threads read Instance at
    /// the same time.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> instance = new();

    public static IRandomNumberGenerator Instance => instance.Value;

    public int Next(int minValue, int maxValue) => random.Next(minValue, maxValue);

    public int Next() => random.Next();

    public int Next(int maxValue) => random.Next(maxValue);

    public double NextDouble() => random.NextDouble();

    public float NextFloat() => (float)random.NextDouble();
}
