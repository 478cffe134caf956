/*
 * Gives wall-clock time through DateTime and elapsed time through a Stopwatch started when the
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
    /// Dividing by Frequency gives seconds, e.g. 5,000,000 ticks at 10,000,000 per second is 0.5 s.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;

    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => stopwatch.Elapsed;
}
