/*
 * Gives wall-clock times from DateTime and elapsed time from one stopwatch per instance, started
 * when that instance is created.
 */
using System;
using System.Diagnostics;

namespace TordaLor;
internal sealed class SystemClock : IClock
{
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    private static readonly IClock instance = new SystemClock();

    public static IClock Instance => instance;
        
    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    /// <summary>
    /// These are raw stopwatch ticks, so divide by Frequency for seconds: 2,000,000 ticks at a
    /// frequency of 10,000,000 is 0.2 s.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => stopwatch.Elapsed;
}
