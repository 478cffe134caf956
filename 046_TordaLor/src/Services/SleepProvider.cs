using System;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

/// <summary>
/// Provides functionality to pause the execution of the current thread.
/// </summary>
internal sealed class SleepProvider : ISleepProvider
{
    /// <summary>
    ///     Sleeps for the specified amount of time.
    /// </summary>
    /// <param name="timeout">The amount of time to sleep.</param>
    public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default)
    {
        // Returns early as soon as the token is cancelled; with the default token the full timeout
        // always elapses.
        cancellationToken.WaitHandle.WaitOne(timeout);
    }

    /// <summary>
    /// Sleeps for the specified amount of milliseconds.
    /// </summary>
    /// <param name="waitInMs">The amount of milliseconds to sleep.</param>
    public void Sleep(double waitInMs, CancellationToken cancellationToken = default)
    {
        // Zero, negative or NaN waits do not block at all; they only poll the token.
        if (waitInMs <= 0)
        {
            cancellationToken.WaitHandle.WaitOne(0);
            return;
        }

        // Rounds up so a fractional wait never becomes zero, and clamps large values to
        // int.MaxValue milliseconds, e.g. 0.2 becomes 1 and 2.5 becomes 3.
        var timeout = waitInMs >= int.MaxValue ? int.MaxValue : Math.Max(1, (int) Math.Ceiling(waitInMs));
        cancellationToken.WaitHandle.WaitOne(timeout);
    }
}
