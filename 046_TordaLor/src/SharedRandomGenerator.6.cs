/*
 * Exposes one process-wide random generator, created lazily on first use of Instance, whose
 * methods all forward to a ThreadSafeRandom.
 */
namespace TordaLor;

internal sealed class SharedRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// The Lazy is built with its default thread-safe mode, so concurrent first reads of Instance
    /// share one object.
    /// </summary>
    private static readonly Lazy<SharedRandomGenerator> LazyInstance = new();
    private readonly ThreadSafeRandom random = new();
        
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

    public float NextFloat()
    {
        // Narrows the double result to float.
        return (float)random.NextDouble();
    }
}
