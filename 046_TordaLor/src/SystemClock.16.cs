/*
 * Gives wall-clock times through DateTime and elapsed time through a Stopwatch started when the
 * shared instance is created.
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
    /// These are raw Stopwatch ticks, and dividing them by Frequency gives seconds.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;

    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => stopwatch.Elapsed;
}
