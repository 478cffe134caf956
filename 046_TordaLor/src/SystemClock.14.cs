/*
 * Supplies wall-clock time from DateTime and a monotonic elapsed time from a Stopwatch that starts
 * when the shared instance is created.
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
    /// These are Stopwatch ticks, and dividing by Frequency gives seconds, so 5,000,000 ticks at
    /// 10,000,000 Hz is 0.5 s.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => stopwatch.Elapsed;
}
