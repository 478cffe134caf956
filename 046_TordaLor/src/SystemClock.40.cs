/*
 * Gives wall-clock time from DateTime and monotonic elapsed time from a stopwatch that starts when
 * the instance is constructed.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        
    public static IClock Instance { get; } = new SystemClock();
    
    public DateTime UtcNow => DateTime.UtcNow;
    
    public DateTime Now => DateTime.Now;
    
    public long Ticks => _stopwatch.ElapsedTicks;
    
    /// <summary>
    /// Dividing Ticks by Frequency gives seconds; for example, 20,000,000 ticks at a Frequency of
    /// 10,000,000 is 2 seconds.
    /// </summary>
    public long Frequency => Stopwatch.Frequency;
    
    public TimeSpan Elapsed => _stopwatch.Elapsed;
}
