/*
 * Wall-clock times come straight from DateTime, while Ticks and Elapsed count from the stopwatch
 * started when the shared instance was built.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private readonly Stopwatch StopWatch = Stopwatch.StartNew();
    private static readonly IClock InstanceField = new SystemClock();

    public static IClock Instance => InstanceField;

    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;

    public long Ticks => StopWatch.ElapsedTicks;
    /// <summary>
    /// This is ticks per second, used to turn Ticks into seconds.
    /// </summary>
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => StopWatch.Elapsed;
}
