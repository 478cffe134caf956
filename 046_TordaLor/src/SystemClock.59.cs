/*
 * Supplies wall-clock time from DateTime and elapsed time from a Stopwatch started when the
 * singleton is constructed.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

/// <summary>
/// Provides a singleton implementation of the IClock interface.
/// </summary>
internal sealed class SystemClock : IClock
{
    public static IClock Instance { get; } = new SystemClock();

    private readonly Stopwatch _timer = Stopwatch.StartNew();

    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;

    /// <summary>
    /// These are Stopwatch ticks, not DateTime ticks; for example, 3,000,000 ticks at a Frequency
    /// of 10,000,000 is 0.3 seconds.
    /// </summary>
    public long Ticks => _timer.ElapsedTicks;

    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => _timer.Elapsed;
}
