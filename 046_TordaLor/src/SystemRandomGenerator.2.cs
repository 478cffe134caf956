/*
 * Exposes a shared random number source: every method forwards to one ThreadSafeRandom instance,
 * and the Lazy field creates the singleton on the first read of Instance.
 */
namespace TordaLor;

internal sealed class SystemRandomGenerator : IRandomNumberGenerator
{
    private static readonly Lazy<SystemRandomGenerator> instance = new();

    private readonly ThreadSafeRandom random = new();

    public static IRandomNumberGenerator Instance => instance.Value;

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
