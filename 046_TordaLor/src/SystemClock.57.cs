/*
 * Supplies wall-clock times and a monotonic elapsed measure from a Stopwatch started when the
 * shared instance is built; Ticks divided by Frequency gives seconds.
 */
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private readonly Stopwatch sw = Stopwatch.StartNew();
    private static readonly IClock instance = new SystemClock();
    public static IClock Instance => instance;

    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;

    public long Ticks => sw.ElapsedTicks;

    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => sw.Elapsed;
}
