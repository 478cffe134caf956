/*
 * Exposes a single lazily created generator that forwards every call unchanged to a
 * ThreadSafeRandom field.
 */
namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// Lazy's parameterless constructor uses thread-safe creation, so concurrent first reads of
    /// Instance still get one object.
    /// </summary>
    private static readonly System.Lazy<ThreadSafeRandomGenerator> LazyInstance = new System.Lazy<ThreadSafeRandomGenerator>();

    private readonly System.Threading.ThreadSafeRandom random = new System.Threading.ThreadSafeRandom();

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
