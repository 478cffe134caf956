using System;
using System.Diagnostics;

namespace TordaLor;
internal sealed class SystemClock : IClock
{
    public static IClock Instance { get; } = new SystemClock();

    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    /// <summary>
    /// Raw Stopwatch ticks; divide by Frequency for seconds, e.g. 30,000,000 ticks at 10,000,000
    /// per second is 3 seconds.
    /// </summary>
    public long Ticks => timer.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => timer.Elapsed;

    /// <summary>
    /// Started once at construction, so Ticks and Elapsed count from when Instance was first
    /// created, not from process start.
    /// </summary>
    private readonly Stopwatch timer = Stopwatch.StartNew();
}

internal sealed class RandomNumberGeneratorInstance : IRandomNumberGenerator
{
    public static IRandomNumberGenerator Instance => instance.Value;

    public int Next(int minValue, int maxValue) => rng.Next(minValue, maxValue);

    public int Next() => rng.Next();

    public int Next(int maxValue) => rng.Next(maxValue);

    public double NextDouble() => rng.NextDouble();

    public float NextFloat() => (float) rng.NextDouble();

    /// <summary>
    /// Lazy defaults to thread-safe creation, so concurrent first callers share one instance.
    /// </summary>
    private static readonly Lazy<RandomNumberGeneratorInstance> instance = new();
    private readonly ThreadSafeRandom rng = new();
}
