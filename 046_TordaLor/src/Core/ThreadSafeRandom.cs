using System.Security.Cryptography;

namespace System.Threading;

/// <summary>
/// Random that may be shared between threads: each thread draws from its own System.Random,
/// seeded from a cryptographic source so threads never share a sequence. Ranges and argument
/// checks are those of System.Random.
/// </summary>
public sealed class ThreadSafeRandom
{
    private readonly ThreadLocal<Random> random = new(() => new Random(RandomNumberGenerator.GetInt32(int.MaxValue)));

    public int Next() => random.Value!.Next();

    public int Next(int maxValue) => random.Value!.Next(maxValue);

    public int Next(int minValue, int maxValue) => random.Value!.Next(minValue, maxValue);

    public double NextDouble() => random.Value!.NextDouble();

    public void NextBytes(byte[] buffer) => random.Value!.NextBytes(buffer);
}
