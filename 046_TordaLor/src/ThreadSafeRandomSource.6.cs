using JetBrains.Annotations;

namespace TordaLor;

internal sealed class ThreadSafeRandomSource : IRandomNumberGenerator
{
    /// <summary>
    /// Every caller gets the same instance, so one random source is shared process-wide.
    /// </summary>
    public static IRandomNumberGenerator Instance => lazyInstace.Value;

    private readonly System.Threading.ThreadSafeRandom random = new();
    /// <summary>
    /// Lazy creates the shared instance on first access to Instance, not when the type loads.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomSource> lazyInstace = new();

    /// <summary>
    /// Returns a random number within the specified range.
    /// </summary>
    [PublicAPI]
    public int Next(int minValue, int maxValue)
    {
        // All calls forward straight to the wrapped generator, so range rules and exceptions for
        // bad bounds are whatever that generator applies.
        return random.Next(minValue, maxValue);
    }

    /// <summary>
    /// Returns a nonnegative random number.
    /// </summary>
    [PublicAPI]
    public int Next()
    {
        return random.Next();
    }

    /// <summary>
    /// Returns a nonnegative random number less than the specified maximum.
    /// </summary>
    [PublicAPI]
    public int Next(int maxValue)
    {
        return random.Next(maxValue);
    }

    /// <summary>
    /// Returns a random floating-point number that is greater than or equal to 0.0 and less than 1.0.
    /// </summary>
    [PublicAPI]
    public double NextDouble()
    {
        return random.NextDouble();
    }
}
