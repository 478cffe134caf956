/*
 * Supplies wall-clock times from DateTime and monotonic elapsed time from a stopwatch started when
 * each instance is built. Ticks divided by Frequency gives the seconds since then.
 */
namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private readonly System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();

    public static IClock Instance { get; } = new SystemClock();

    public System.DateTime UtcNow => System.DateTime.UtcNow;

    public System.DateTime Now => System.DateTime.Now;

    public long Ticks => stopwatch.ElapsedTicks;

    public long Frequency => System.Diagnostics.Stopwatch.Frequency;

    public System.TimeSpan Elapsed => stopwatch.Elapsed;
}
