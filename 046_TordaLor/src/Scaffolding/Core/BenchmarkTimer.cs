using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

/// <summary>
/// Measures an operation and logs its steps with the time elapsed since the start and since the
/// previous step; on disposal the total is logged when WithLoggingOnDisposal was requested.
/// </summary>
public sealed class BenchmarkTimer : IDisposable
{
    private readonly string benchmarkName;
    private readonly IFluentLog log;
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();
    private TimeSpan previousStep;
    private FluentLogLevel logLevel = FluentLogLevel.Debug;
    private bool logOnDisposal;

    public BenchmarkTimer(string benchmarkName, IFluentLog log, [CallerMemberName] string propertyName = null)
    {
        this.benchmarkName = string.IsNullOrEmpty(propertyName) ? benchmarkName : $"{propertyName}: {benchmarkName}";
        this.log = log ?? throw new ArgumentNullException(nameof(log));
    }

    public BenchmarkTimer(IFluentLog log, string benchmarkName, [CallerMemberName] string propertyName = null)
        : this(benchmarkName, log, propertyName)
    {
    }

    public TimeSpan Elapsed => stopwatch.Elapsed;

    public long ElapsedMilliseconds => stopwatch.ElapsedMilliseconds;

    public long ElapsedTicks => stopwatch.ElapsedTicks;

    public BenchmarkTimer WithLogLevel(FluentLogLevel level)
    {
        logLevel = level;
        return this;
    }

    public BenchmarkTimer WithLoggingOnDisposal()
    {
        logOnDisposal = true;
        return this;
    }

    /// <summary>
    /// Logs the step with the time since the start and since the previous step.
    /// </summary>
    public void Step(string message)
    {
        var elapsed = stopwatch.Elapsed;
        var sinceLast = elapsed - previousStep;
        previousStep = elapsed;
        log.Write(logLevel, () => $"[{benchmarkName}] {message} (+{sinceLast.TotalMilliseconds:F0}ms, total {elapsed.TotalMilliseconds:F0}ms)");
    }

    public void Dispose()
    {
        stopwatch.Stop();
        if (logOnDisposal)
        {
            log.Write(logLevel, () => $"[{benchmarkName}] Completed in {stopwatch.Elapsed.TotalMilliseconds:F0}ms");
        }
    }
}
