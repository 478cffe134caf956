/*
 * Clock giving wall-clock time and elapsed time from a stopwatch that starts when the shared
 * instance is created.
 */
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();
    private static readonly IClock instance = new SystemClock();
    public static IClock Instance => instance;

    public System.DateTime UtcNow => System.DateTime.UtcNow;

    public System.DateTime Now => System.DateTime.Now;

    /// <summary>
    /// Divide by Frequency for seconds: 20,000,000 ticks at 10,000,000 per second is 2 s.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;

    public long Frequency => Stopwatch.Frequency;

    public System.TimeSpan Elapsed => stopwatch.Elapsed;
}
