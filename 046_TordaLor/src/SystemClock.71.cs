/*
 * Exposes process-wide singletons that forward time readings to a stopwatch and random draws to
 * one shared random source.
 */
namespace TordaLor;

using System.Diagnostics;

using TordaLor.Common;

using TordaLor.Services;

using System;

using TordaLor.Scaffolding;


internal sealed class SystemClock : IClock
{
  public static IClock Instance => SystemClock.instance;
  /// <summary>
  /// Started when the singleton is built, so Ticks and Elapsed count from then, not from process
  /// start.
  /// </summary>
  private readonly Stopwatch stopwatch = Stopwatch.StartNew();

  public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;

  public long Ticks
  {
    get
    {
      // These are stopwatch ticks, not DateTime ticks. 5,000,000 ticks at a Frequency of
      // 10,000,000 is 0.5 s.
      return this.stopwatch.ElapsedTicks;
    }
  }

  public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => this.stopwatch.Elapsed;

  private static readonly IClock instance = new SystemClock();
}

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
  public static IRandomNumberGenerator Instance
  {
    get
    {
      return ThreadSafeRandomGenerator.instance.Value;
    }
  }

  public int Next(int minValue, int maxValue) => this.random.Next(minValue, maxValue);

  public int Next() => this.random.Next();

    public int Next(int maxValue) => this.random.Next(maxValue);

    public double NextDouble() => this.random.NextDouble();

  public float NextFloat() => (float) this.random.NextDouble();

    private readonly ThreadSafeRandom random = new ThreadSafeRandom();
/// <summary>
/// The default Lazy mode creates the generator once, even under concurrent first reads of Instance.
/// </summary>
private static readonly Lazy<ThreadSafeRandomGenerator> instance = new Lazy<ThreadSafeRandomGenerator>();
}
