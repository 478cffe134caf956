/*
 * Gives wall-clock times from DateTime and a monotonic elapsed time from one Stopwatch started
 * when the clock is created.
 */
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    public static IClock Instance { get; } = new SystemClock();

    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;

    /// <summary>
    /// These are Stopwatch ticks, not DateTime ticks; for example, 20,000,000 ticks at a Frequency
    /// of 10,000,000 is 2 seconds.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => stopwatch.Elapsed;
}
