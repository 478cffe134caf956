using System;
using System.Threading;
using JetBrains.Annotations;
using TordaLor.Logging;

namespace LorraLia.Scripting.Api;

/// <summary>
/// Minimal surface that scripts use: cancellation, arguments, sleeps and a disposal signal.
/// </summary>
public interface IScriptSandbox : IDisposable
{
    /// <summary>
    /// CancellationToken that will be triggered by cancelling graph execution
    /// </summary>
    CancellationToken cancellationToken { get; set; }
    /// <summary>
    /// Command-line style arguments that are passed to the script.
    /// </summary>
    string[] args { get; set; }

    /// <summary>
    /// Sleeps until either delay is elapsed or <see cref="cancellationToken"/> is cancelled.
    /// The latter results in <see cref="OperationCanceledException"/>
    /// </summary>
    /// <param name="delay">Sleep delay</param>
    void Sleep(TimeSpan delay);

    /// <summary>
    /// Sleeps for a specified number of milliseconds.
    /// </summary>
    /// <param name="delayMs">Number of milliseconds to sleep</param>
    void Sleep(int delayMs);

    /// <summary>
    /// Sleeps for a specified number of milliseconds.
    /// </summary>
    /// <param name="delayMs">Number of milliseconds to sleep</param>
    void Sleep(double delayMs);

    /// <summary>
    /// Sleeps for a random number of milliseconds between <paramref name="minDelayMs"/> and <paramref name="maxDelayMs"/>.
    /// </summary>
    /// <param name="minDelayMs">The minimum number of milliseconds to sleep</param>
    /// <param name="maxDelayMs">The maximum number of milliseconds to sleep</param>
    void Sleep(double minDelayMs, double maxDelayMs);

    /// <summary>
    /// Signals when the sandbox is disposed.
    /// </summary>
    [PublicAPI]
    IObservable<System.Reactive.Unit> WhenDisposed { get; }
}
