/*
 * Supplies wall-clock time from DateTime and monotonic elapsed time from a Stopwatch started at
 * construction.
 */
using System;
using System.Diagnostics;
using TordaLor.Scaffolding;

namespace TordaLor;

internal sealed class Clock : IClock
{
    public static IClock Instance { get; } = new Clock();

    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public Clock()
    {
    }

    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    /// <summary>
    /// Raw Stopwatch ticks; divide by Frequency to get seconds.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => stopwatch.Elapsed;
}
