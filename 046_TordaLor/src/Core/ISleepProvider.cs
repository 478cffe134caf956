using System;
using System.Threading;

namespace TordaLor.Services;

/// <summary>
/// Blocks the current thread for a while; returns early when the token is cancelled.
/// </summary>
public interface ISleepProvider
{
    void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default);

    void Sleep(double milliseconds, CancellationToken cancellationToken = default);
}
