/*
 * Gives wall-clock times from DateTime and elapsed time from a stopwatch started when the instance
 * is built; divide Ticks by Frequency to get seconds.
 */
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public static IClock Instance { get; } = new SystemClock();

    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;

    public long Ticks => stopwatch.ElapsedTicks;

    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => stopwatch.Elapsed;
}
