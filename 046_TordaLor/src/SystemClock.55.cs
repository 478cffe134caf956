/*
 * Reads the time from the system clock and measures intervals with a stopwatch that starts when
 * the single instance is created.
 */
using System;
using System.Diagnostics;
using TordaLor.Scaffolding;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    public static IClock Instance { get; } = new SystemClock();

    private readonly Stopwatch timer = Stopwatch.StartNew();

    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;

    /// <summary>
    /// These are Stopwatch ticks, not DateTime ticks, so dividing by Frequency gives seconds.
    /// </summary>
    public long Ticks => timer.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => timer.Elapsed;
}
