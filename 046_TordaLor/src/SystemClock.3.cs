/*
 * Gives wall-clock times straight from DateTime, and elapsed readings from a stopwatch started
 * when each instance is built.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;

namespace TordaLor;

/// <summary>
/// Default implememtation of <see cref="IClock"/>
/// </summary>
[PublicAPI]
internal sealed class SystemClock : IClock
{
    private readonly System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();

    public static IClock Instance { get; } = new SystemClock();

    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;

    /// <summary>
    /// These are stopwatch ticks, not DateTime ticks: 20000 ticks at a Frequency of 10000000 equals
    /// 2 ms.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;

    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => stopwatch.Elapsed;
}
