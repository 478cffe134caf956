/*
 * Gives wall-clock time from DateTime and monotonic elapsed time from a Stopwatch started when
 * each instance is built.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public static IClock Instance { get; } = new SystemClock();

    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    /// <summary>
    /// Raw stopwatch ticks; dividing by Frequency converts them to seconds.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => stopwatch.Elapsed;
}
