/*
 * Exposes the machine's clock through IClock. Wall-clock times come from DateTime, while Ticks,
 * Frequency and Elapsed read one stopwatch started when the shared Instance is built.
 */
using System.Diagnostics;
using TordaLor.Services;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public static IClock Instance { get; } = new SystemClock();
        
    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    /// <summary>
    /// Raw stopwatch ticks; divide by Frequency to get seconds.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => stopwatch.Elapsed;
}
