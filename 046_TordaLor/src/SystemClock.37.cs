/*
 * Provides UTC and local wall-clock time, plus monotonic elapsed time from a Stopwatch started
 * when the instance is built.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private readonly Stopwatch sw = Stopwatch.StartNew();

    public SystemClock()
    {
    }

    public static IClock Instance { get; } = new SystemClock();

    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;

    /// <summary>
    /// Divide by Frequency to get seconds.
    /// </summary>
    public long Ticks => sw.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => sw.Elapsed;
}
