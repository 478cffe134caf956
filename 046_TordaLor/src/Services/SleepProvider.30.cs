/*
 * Blocks the calling thread for a timeout, returning early if the cancellation token is signalled.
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

    public void Sleep(double timeoutInMilliseconds, CancellationToken cancellationToken = default)
    {
        // The cast drops fractional milliseconds, so 2.9 waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int) timeoutInMilliseconds);
    }
}
