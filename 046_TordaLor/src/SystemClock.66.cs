/*
 * Gives wall-clock time through DateTime and elapsed time through a Stopwatch started at
 * construction; Ticks divided by Frequency gives seconds.
 */
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;
    
    public long Ticks => stopwatch.ElapsedTicks;

    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => stopwatch.Elapsed;
    
    public static IClock Instance { get; } = new SystemClock();
}
