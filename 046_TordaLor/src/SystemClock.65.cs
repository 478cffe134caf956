/*
 * Clock behind IClock: wall-clock times come straight from DateTime, while Ticks and Elapsed
 * measure from when this instance's stopwatch starts.
 */
using System;
using System.Diagnostics;
using TordaLor.Scaffolding;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private readonly Stopwatch sw = Stopwatch.StartNew();

    public static IClock Instance { get; } = new SystemClock();

    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;

    public long Ticks => sw.ElapsedTicks;

    /// <summary>
    /// Frequency is stopwatch ticks per second, so Ticks divided by Frequency gives seconds.
    /// </summary>
    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => sw.Elapsed;
        
}
