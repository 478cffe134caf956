/*
 * Gives wall-clock dates from DateTime and elapsed time from a Stopwatch that starts when the
 * instance is built.
 */
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    public static IClock Instance { get; } = new SystemClock();
    
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();
        
    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    /// <summary>
    /// These are Stopwatch ticks, so divide by Frequency to get seconds.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => stopwatch.Elapsed;
}
