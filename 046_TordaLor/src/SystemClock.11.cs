/*
 * Reports wall-clock times from DateTime, and monotonic elapsed time from one Stopwatch started
 * when the shared Instance is created.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    public static IClock Instance { get; } = new SystemClock();

    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;

    /// <summary>
    /// These are raw Stopwatch ticks, so dividing by Frequency gives seconds.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;

    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => stopwatch.Elapsed;
}
