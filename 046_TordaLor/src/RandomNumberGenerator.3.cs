/*
 * Wraps a ThreadSafeRandom behind IRandomNumberGenerator and exposes one lazily created shared
 * instance whose methods forward straight to it.
 */
using TordaLor.Services;

namespace TordaLor;

internal sealed class RandomNumberGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// The default Lazy constructor builds the instance with its parameterless constructor on first
    /// access to Instance, using thread-safe initialization.
    /// </summary>
    private static readonly Lazy<RandomNumberGenerator> LazyInstance = new();
    private readonly ThreadSafeRandom random = new();

    public static IRandomNumberGenerator Instance => LazyInstance.Value;

    public int Next(int min, int max)
    {
        return random.Next(min, max);
    }

    public int Next()
    {
        return random.Next();
    }

    public int Next(int max)
    {
        return random.Next(max);
    }

    public double NextDouble()
    {
        return random.NextDouble();
    }
}
