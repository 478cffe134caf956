/*
 * Supplies one shared IClock, taking wall-clock times from DateTime and elapsed readings from a
 * Stopwatch that starts when the static instance is built.
 */
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock {
    private static readonly IClock InstanceValue = new SystemClock();

    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public static IClock Instance => InstanceValue;

    public DateTime UtcNow => DateTime.UtcNow;

    public DateTime Now => DateTime.Now;

    /// <summary>
    /// Raw Stopwatch ticks; divide by Frequency to get seconds.
    /// </summary>
    public long Ticks => stopwatch.ElapsedTicks;

    public long Frequency => Stopwatch.Frequency;

    public TimeSpan Elapsed => stopwatch.Elapsed;
}
