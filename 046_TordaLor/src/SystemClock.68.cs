/*
 * Wall-clock times come straight from DateTime, while Ticks and Elapsed measure time since this
 * instance was created.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private readonly Stopwatch Sw = Stopwatch.StartNew();
    public static IClock Instance { get; } = new SystemClock();
    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    /// <summary>
    /// Counts in Stopwatch.Frequency units per second, not DateTime ticks.
    /// </summary>
    public long Ticks => Sw.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => Sw.Elapsed;
}
