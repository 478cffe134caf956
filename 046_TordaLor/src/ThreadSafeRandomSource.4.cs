/*
 * Forwards every call to one shared ThreadSafeRandom behind a lazily created singleton; NextFloat
 * narrows NextDouble to float.
 */
namespace TordaLor;

internal sealed class ThreadSafeRandomSource : IRandomNumberGenerator
{
    /// <summary>
    /// The default Lazy constructor initializes thread-safely through the parameterless
    /// constructor, so concurrent first reads of Instance create only one object.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomSource> LazyInstance = new();

    private readonly ThreadSafeRandom rnd = new();
        
    public static IRandomNumberGenerator Instance => LazyInstance.Value;

    public int Next(int minValue, int maxValue)
    {
        return rnd.Next(minValue, maxValue);
    }

    public int Next()
    {
        return rnd.Next();
    }

    public int Next(int maxValue)
    {
        return rnd.Next(maxValue);
    }

    public double NextDouble()
    {
        return rnd.NextDouble();
    }

    public float NextFloat()
    {
        return (float) rnd.NextDouble();
    }
}
