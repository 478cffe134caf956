/*
 * Shared clock that reads wall time from DateTime and elapsed time from a stopwatch started when
 * the singleton is created.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private static readonly IClock InstanceValue = new SystemClock();

    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public static IClock Instance => InstanceValue;

    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;

    /// <summary>
    /// Raw stopwatch ticks; divide by Frequency to get seconds, e.g. 5,000,000 ticks at a Frequency
    /// of 10,000,000 is 0.5 s.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;

    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => stopwatch.Elapsed;
}
