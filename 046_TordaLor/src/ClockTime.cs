/*
 * Provides wall-clock dates from DateTime and elapsed time from a stopwatch that starts when the
 * instance is constructed.
 */
using System.Diagnostics;
using TordaLor.Services;

namespace TordaLor;

internal sealed class ClockTime : IClock
{
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public static IClock Instance { get; } = new ClockTime();

    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;

    /// <summary>
    /// These are Stopwatch units, so divide by Frequency to get seconds.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;

    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => stopwatch.Elapsed;
}
