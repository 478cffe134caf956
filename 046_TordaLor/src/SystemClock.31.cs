/*
 * Gives wall-clock time through DateTime and elapsed time through a Stopwatch started when each
 * instance is created; divide Ticks by Frequency to get seconds.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private static readonly IClock ClockInstance = new SystemClock();

    private readonly Stopwatch StopwatchTicks = Stopwatch.StartNew();

    public static IClock Instance => ClockInstance;

    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    public long Ticks => StopwatchTicks.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => StopwatchTicks.Elapsed;
}
