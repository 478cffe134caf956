/*
 * A process-wide random number source that forwards each call to a single ThreadSafeRandom, held
 * by a lazily created instance.
 */
namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// Default Lazy construction is thread-safe, so concurrent first reads of Instance share one
    /// object.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> instanceSupplier = new();

    private readonly ThreadSafeRandom impl = new();

    public static IRandomNumberGenerator Instance => instanceSupplier.Value;

    public int Next(int minValue, int maxValue)
    {
        return impl.Next(minValue, maxValue);
    }

    public int Next()
    {
        return impl.Next();
    }

    public int Next(int maxValue)
    {
        return impl.Next(maxValue);
    }

    public double NextDouble()
    {
        return impl.NextDouble();
    }

    public float NextFloat()
    {
        return (float)impl.NextDouble();
    }
}
