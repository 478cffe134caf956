/*
 * Blocks the calling thread for a given time, returning early if the token is cancelled.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan time, CancellationToken cancellationToken = default(CancellationToken))
    {
        cancellationToken.WaitHandle.WaitOne(time);
    }

    public void Sleep(double milliseconds, CancellationToken cancellationToken = default(CancellationToken))
    {
        // Fractional milliseconds are truncated, so 2.9 waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int)milliseconds);
    }
}
