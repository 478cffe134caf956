using System.Diagnostics;

namespace TordaLor;

/// <summary>
/// Wall-clock times can jump when the system time changes; Ticks and Elapsed come from a stopwatch
/// started with the instance and only move forward.
/// </summary>
internal sealed class SystemClock : IClock
{
    public static IClock Instance { get; } = new SystemClock();

    /// <summary>
    /// Ticks are in Stopwatch units, so divide by Frequency to get seconds, not by
    /// TimeSpan.TicksPerSecond.
    /// </summary>
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;

    /// <summary>
    /// The current value of the high-resolution performance counter, in ticks.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;

    /// <summary>
    /// Gets the frequency, in ticks per second, of the high-resolution performance counter.
    /// </summary>
    public long Frequency => Stopwatch.Frequency;

    /// <summary>
    /// The relative monotonic value
    /// </summary>
    public TimeSpan Elapsed => stopwatch.Elapsed;
}
