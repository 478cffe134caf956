/*
 * Exposes one process-wide random source through IRandomNumberGenerator, and each method forwards
 * to the same ThreadSafeRandom, read through its Random view.
 */
namespace TordaLor;

internal sealed class SharedRandomGenerator : IRandomNumberGenerator {
    /// <summary>
    /// The default Lazy mode builds the instance once, thread-safely, on the first read of Value.
    /// </summary>
    private static readonly Lazy<SharedRandomGenerator> InstanceSupplier = new Lazy<SharedRandomGenerator>();

    private readonly ThreadSafeRandom random = new ThreadSafeRandom();

    public static IRandomNumberGenerator Instance => InstanceSupplier.Value;

    public int Next(int minValue, int maxValue) {
        return ((Random) random).Next(minValue, maxValue);
    }

    public int Next() {
        return ((Random) random).Next();
    }

    public int Next(int maxValue) {
        return ((Random) random).Next(maxValue);
    }

    public double NextDouble() {
        return ((Random) random).NextDouble();
    }

    public float NextFloat() {
        // Narrows the double from [0, 1) to single precision.
        return (float) ((Random) random).NextDouble();
    }
}
