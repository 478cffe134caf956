/*
 * Shared clock with wall-clock times from DateTime and monotonic readings from a Stopwatch started
 * when the instance is built. Ticks divided by Frequency gives seconds, for example 30,000,000 /
 * 10,000,000 = 3 s.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    public static IClock Instance { get; } = new SystemClock();

    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    public long Ticks => sw.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => sw.Elapsed;

    private readonly Stopwatch sw = Stopwatch.StartNew();
}
