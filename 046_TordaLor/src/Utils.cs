/*
 * Supplies single shared implementations of a clock and a random number generator, each forwarding
 * to the system time, a Stopwatch or a ThreadSafeRandom.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    public static IClock Instance { get; } = new SystemClock();
    
    /// <summary>
    /// Started when the static Instance is created, so Ticks and Elapsed count from that point,
    /// with Ticks in Stopwatch ticks at Frequency per second.
    /// </summary>
    private readonly Stopwatch watch = Stopwatch.StartNew();
    
    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;

    public long Ticks => watch.ElapsedTicks;

    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => watch.Elapsed;
}

internal sealed class ThreadSafeRandomNumberGenerator : IRandomNumberGenerator
{
    /// <summary>
    /// The default Lazy mode builds the instance once, on the first read of Instance, using the
    /// parameterless constructor.
    /// </summary>
    private static readonly Lazy<ThreadSafeRandomNumberGenerator> InstanceSupplier = new();

    private readonly ThreadSafeRandom random = new();

    public static IRandomNumberGenerator Instance => InstanceSupplier.Value;

    public int Next(int minValue, int maxValue) => random.Next(minValue, maxValue);

    public int Next() => random.Next();

    public int Next(int maxValue) => random.Next(maxValue);

    public double NextDouble() => random.NextDouble();
}
