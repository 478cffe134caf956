/*
 * Wraps DateTime and a Stopwatch started when the shared Instance is created, so Ticks and Elapsed
 * count from then.
 */
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    public static IClock Instance { get; } = new SystemClock();
    
    // high precision stopwatch
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    /// <summary>
    /// Stopwatch ticks: divide by Frequency to get seconds.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    
    public TimeSpan Elapsed => stopwatch.Elapsed;
}
