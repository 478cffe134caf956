/*
 * Exposes one shared generator that forwards each call to a ThreadSafeRandom. The default Lazy
 * creates that instance on the first read of Instance. NextFloat narrows NextDouble's result to
 * float.
 */
namespace TordaLor;

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
    private static readonly Lazy<ThreadSafeRandomGenerator> ThreadSafeRandomLazy = new();

    private readonly ThreadSafeRandom random = new();

    public static IRandomNumberGenerator Instance => ThreadSafeRandomLazy.Value;

    public int Next(int a, int b) => random.Next(a, b);

    public int Next() => random.Next();

    public int Next(int max) => random.Next(max);

    public double NextDouble() => random.NextDouble();

    public float NextFloat() => (float)random.NextDouble();
}
