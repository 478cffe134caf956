/*
 * Offers one lazily created, process-wide random number source that passes each call on to the
 * ThreadSafeRandom instance it holds.
 */
namespace TordaLor;

internal sealed class ThreadSafeRandomSource : IRandomNumberGenerator
{
    public static IRandomNumberGenerator Instance => lazy.Value;

    /// <summary>
    /// The parameterless Lazy constructor builds the instance with its default constructor and
    /// locks during creation, so threads that read Instance for the first time at once share one
    /// object.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomSource> lazy = new();

    private readonly Random random = new ThreadSafeRandom();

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
