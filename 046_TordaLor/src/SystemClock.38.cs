/*
 * Supplies wall-clock time plus a stopwatch started at construction; Ticks counts stopwatch ticks
 * rather than DateTime ticks, so dividing by Frequency gives seconds.
 */
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();
    public static IClock Instance { get; } = new SystemClock();
    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    public long Ticks => stopwatch.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => stopwatch.Elapsed;
}
