/*
 * Serves wall-clock times plus monotonic elapsed time from a stopwatch started when the clock is
 * created.
 */
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public static IClock Instance { get; } = new SystemClock();

    public DateTime UtcNow => DateTime.UtcNow;
    
    public DateTime Now => DateTime.Now;

    /// <summary>
    /// Stopwatch ticks, not DateTime ticks: seconds equal Ticks divided by Frequency, so 2,000,000
    /// ticks at 10,000,000 per second is 0.2 s.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;
    
    public long Frequency => Stopwatch.Frequency;
    
    public TimeSpan Elapsed => stopwatch.Elapsed;
}
