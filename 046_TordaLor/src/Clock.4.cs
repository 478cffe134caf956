/*
 * Wall-clock times come from DateTime, while Ticks and Elapsed come from one Stopwatch started
 * when the shared instance is built.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;

namespace TordaLor;

internal sealed class Clock : IClock
{
    public static IClock Instance { get; } = new Clock();

    private readonly Stopwatch stp = Stopwatch.StartNew();

    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    /// <summary>
    /// These are Stopwatch units, so divide by Frequency to get seconds.
    /// </summary>
    public long Ticks => stp.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => stp.Elapsed;
}
