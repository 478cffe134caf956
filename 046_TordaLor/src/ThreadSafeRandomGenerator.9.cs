/*
 * Offers one shared generator through Instance, and each method hands its call to a wrapped
 * ThreadSafeRandom object.
 */
namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// Lazy with no arguments builds the generator with its parameterless constructor, once, on
    /// first access to Instance.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> ThreadSafeRandomValue = new Lazy<ThreadSafeRandomGenerator>();

    private readonly ThreadSafeRandom threadSafeRandom = new();

    public static IRandomNumberGenerator Instance => ThreadSafeRandomValue.Value;

    public int Next(int minValue, int maxValue)
    {
        return threadSafeRandom.Next(minValue, maxValue);
    }

    public int Next()
    {
        return threadSafeRandom.Next();
    }

    public int Next(int maxValue)
    {
        return threadSafeRandom.Next(maxValue);
    }

    public double NextDouble()
    {
        return threadSafeRandom.NextDouble();
    }

    public float NextFloat()
    {
        // The double result is narrowed to float precision.
        return (float)threadSafeRandom.NextDouble();
    }
}
