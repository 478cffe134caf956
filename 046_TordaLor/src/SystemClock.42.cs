/*
 * Gives wall-clock times from DateTime and monotonic elapsed time from a Stopwatch that starts
 * when the instance is constructed.
 */
namespace TordaLor;

internal sealed class SystemClock : IClock
{
    private readonly Stopwatch sw = Stopwatch.StartNew();

    public static IClock Instance { get; } = new SystemClock();
        
    public DateTime UtcNow => DateTime.UtcNow;
    public DateTime Now => DateTime.Now;
    public long Ticks => sw.ElapsedTicks;
    public long Frequency => Stopwatch.Frequency;
    public TimeSpan Elapsed => sw.Elapsed;
}
