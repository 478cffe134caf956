using System.Diagnostics;

namespace TordaLor.Scaffolding;

/// <summary>
/// Allocation-free stopwatch: a start timestamp and the time passed since it.
/// </summary>
public readonly struct ValueStopwatch
{
    private readonly long startTimestamp;

    private ValueStopwatch(long startTimestamp)
    {
        this.startTimestamp = startTimestamp;
    }

    public static ValueStopwatch StartNew() => new(Stopwatch.GetTimestamp());

    public TimeSpan Elapsed => Stopwatch.GetElapsedTime(startTimestamp);

    public double ElapsedMilliseconds => Elapsed.TotalMilliseconds;
}
