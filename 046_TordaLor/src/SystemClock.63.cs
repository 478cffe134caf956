/*
 * Gives wall-clock time from DateTime and elapsed time from one stopwatch that starts when the
 * shared instance is created.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private static readonly IClock instance = new SystemClock();

    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public static IClock Instance => instance;

    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    /// <summary>
    /// These are stopwatch ticks, not DateTime ticks; divide them by Frequency to get seconds.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => stopwatch.Elapsed;
}
