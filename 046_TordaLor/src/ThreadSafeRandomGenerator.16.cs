/*
 * Exposes one shared ThreadSafeRandom through IRandomNumberGenerator, built on first Instance
 * access by a default Lazy, which is thread-safe; every method forwards to it.
 */
namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    private static readonly Lazy<ThreadSafeRandomGenerator> instance = new();
    private readonly ThreadSafeRandom random = new();
    
    public static IRandomNumberGenerator Instance => instance.Value;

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

    /// <summary>
    /// Narrows NextDouble's result to float, dropping precision beyond float's mantissa.
    /// </summary>
    public float NextFloat()
    {
        return (float)random.NextDouble();
    }
}
