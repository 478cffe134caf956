/*
 * Implements IClock with wall-clock time from DateTime and elapsed time from one Stopwatch,
 * started when the shared instance is created.
 */
using System;
using System.Diagnostics;
using TordaLor.Scaffolding;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    public static IClock Instance => instance;

    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;

    /// <summary>
    /// These are Stopwatch ticks, so dividing by Frequency gives seconds: 20,000,000 ticks at
    /// 10,000,000 per second is 2 s.
    /// </summary>
    public long Ticks => elapsedTimeMeasurementService.ElapsedTicks;

    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => elapsedTimeMeasurementService.Elapsed;

    private readonly Stopwatch elapsedTimeMeasurementService = Stopwatch.StartNew();

    private static readonly IClock instance = new SystemClock();
}
