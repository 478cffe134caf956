/*
 * Exposes one shared generator, created on the first use of Instance, and every call forwards to a
 * ThreadSafeRandom.
 */
namespace TordaLor;

internal sealed class ThreadSafeRandomNumberGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// The default Lazy constructor is thread-safe, so concurrent first calls still build only one
    /// instance.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomNumberGenerator> Lazy = new Lazy<ThreadSafeRandomNumberGenerator>();
    private readonly ThreadSafeRandom random = new ThreadSafeRandom();
    public static IRandomNumberGenerator Instance => Lazy.Value;
    public int Next(int minValue, int maxValue) => random.Next(minValue, maxValue);
    public int Next() => random.Next();
    public int Next(int maxValue) => random.Next(maxValue);
    public double NextDouble() => random.NextDouble();
    public float NextFloat() => (float) random.NextDouble();
}
