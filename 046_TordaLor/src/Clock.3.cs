/*
 * Serves wall-clock time from DateTime and elapsed time from one Stopwatch that starts when the
 * shared instance is built.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class Clock : IClock
{
    private static readonly IClock InstanceValue = new Clock();

    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public static IClock Instance => InstanceValue;

    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;

    /// <summary>
    /// Raw Stopwatch ticks; dividing by Frequency gives seconds.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;

    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => stopwatch.Elapsed;
}
