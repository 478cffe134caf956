/*
 * Supplies wall-clock time from DateTime and elapsed time from a Stopwatch started when the shared
 * instance is created, so Ticks and Elapsed count from that moment.
 */
using System;
using System.Diagnostics;
using TordaLor.Logging;

// ReSharper disable once CheckNamespace
namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private static readonly IClock InstanceValue = new SystemClock();
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public static IClock Instance => InstanceValue;

    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    public long Ticks => stopwatch.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => stopwatch.Elapsed;
}
