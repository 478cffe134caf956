/*
 * Supplies wall-clock times plus a monotonic stopwatch reading through a single static instance.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    public static IClock Instance { get; } = new SystemClock();

    /// <summary>
    /// Started at construction, so Ticks and Elapsed count from when Instance is initialized.
    /// </summary>
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    /// <summary>
    /// Raw ticks, so 3,000,000 ticks at a Frequency of 10,000,000 equal 0.3 seconds.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => stopwatch.Elapsed;
}
