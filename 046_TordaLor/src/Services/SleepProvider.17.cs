/*
 * Blocks the calling thread for a given time, returning early if the token is cancelled.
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

    public void Sleep(double ms, CancellationToken cancellationToken = default)
    {
        // The cast truncates, so 2.9 waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int) ms);
    }
}
