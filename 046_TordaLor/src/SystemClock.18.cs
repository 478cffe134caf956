/*
 * Serves IClock from the system clock and from a Stopwatch started when each instance is built, so
 * Ticks and Elapsed count from that moment.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    public static IClock Instance => DefaultClock;

    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;

    public long Ticks => StopWatch.ElapsedTicks;

    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => StopWatch.Elapsed;

    private readonly Stopwatch StopWatch = Stopwatch.StartNew();
    private static readonly IClock DefaultClock = new SystemClock();
}
