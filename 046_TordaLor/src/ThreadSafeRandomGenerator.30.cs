/*
 * Exposes one shared generator whose methods forward to a ThreadSafeRandom viewed as a Random.
 */
namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    private readonly ThreadSafeRandom random = new();
    /// <summary>
    /// Lazy builds the generator with its parameterless constructor on the first read of Instance,
    /// and its default mode lets only one thread create it.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomGenerator> scope = new();
    public static IRandomNumberGenerator Instance => scope.Value;

    public int Next(int fromInclusive, int toExclusive)
    {
        return ((Random)random).Next(fromInclusive, toExclusive);
    }

    public int Next()
    {
        return ((Random)random).Next();
    }

    public int Next(int toExclusive)
    {
        return ((Random)random).Next(toExclusive);
    }

    public double NextDouble()
    {
        return ((Random)random).NextDouble();
    }
}
