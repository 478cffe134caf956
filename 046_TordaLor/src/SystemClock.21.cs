/*
 * Gives the current wall-clock times plus a monotonic stopwatch started when the single shared
 * instance is built.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private readonly Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
    private static readonly IClock instance = new SystemClock();
    public static IClock Instance => instance;
    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    /// <summary>
    /// Raw stopwatch ticks; divide by Frequency for seconds, e.g. 5,000,000 ticks at 10,000,000 per
    /// second is 0.5 s.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => stopwatch.Elapsed;
}
