using System.Diagnostics;

namespace TordaLor;

/// <summary>
///     UtcClock based on stopWatch
///     Use this class if precision is needed
/// </summary>
internal sealed class SystemClock : IClock
{
    private static readonly IClock instance = new SystemClock();

    /// <summary>
    /// Started at construction, so Ticks and Elapsed count from then. Ticks are Stopwatch ticks:
    /// seconds = Ticks / Frequency, e.g. 5,000,000 at 10,000,000 per second is 0.5 s.
    /// </summary>
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public static IClock Instance => instance;

    /// <summary>
    ///     System.DateTime.UtcNow
    /// </summary>
    public DateTime UtcNow => DateTime.UtcNow;

    /// <summary>
    ///     System.DateTime.Now
    /// </summary>
    public DateTime Now => DateTime.Now;

    /// <summary>
    ///     Stopwatch.ElapsedTicks
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;

    /// <summary>
    ///     Stopwatch.Frequency
    /// </summary>
    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => stopwatch.Elapsed;
}
