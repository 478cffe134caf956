/*
 * Supplies wall-clock time from DateTime and monotonic elapsed time from one Stopwatch, started
 * when each instance is constructed.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private static readonly IClock instance = new SystemClock();
    public static IClock Instance => instance;
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;
    /// <summary>
    /// Raw stopwatch ticks; divide by Frequency to get seconds.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => stopwatch.Elapsed;
}
