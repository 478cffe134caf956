/*
 * Puts a ThreadSafeRandom behind IRandomNumberGenerator and shares one lazily created instance,
 * with each method forwarding to that single random object.
 */
using ThreadSafeRandom = System.Threading.ThreadSafeRandom;

namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// With no factory, Lazy builds the instance through the parameterless constructor on the first
    /// read of Instance.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> InstanceSupplier = new();

    private readonly ThreadSafeRandom random = new();

    public static IRandomNumberGenerator Instance => InstanceSupplier.Value;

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
        // NextDouble lies in [0, 1), but the float cast can round values just below 1 up to 1.0f.
        return (float)random.NextDouble();
    }
}
