/*
 * Blocks the calling thread for a timeout, returning early once the token is cancelled.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(double milliseconds, CancellationToken cancellationToken = default)
    {
        // Fractional milliseconds are truncated, so 2.9 waits 2.
        cancellationToken.WaitHandle.WaitOne((int)milliseconds);
    }
}
