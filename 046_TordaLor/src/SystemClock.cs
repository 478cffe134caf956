/*
 * Supplies wall-clock time from DateTime and elapsed time from a single Stopwatch shared through a
 * static instance.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    public static IClock Instance { get; } = new SystemClock();

    /// <summary>
    /// Starts when the instance is created, so Ticks and Elapsed count from then; Ticks divided by
    /// Frequency gives seconds.
    /// </summary>
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();
    
    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;

    public long Ticks => stopwatch.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    
    public TimeSpan Elapsed => stopwatch.Elapsed;
}
