/*
 * Blocks the calling thread for the given timeout, returning early if the cancellation token is
 * signalled.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class CancellableSleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(double timeoutMs, CancellationToken cancellationToken = default)
    {
        // The cast truncates fractional milliseconds, so 2.9 ms waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int)timeoutMs);
    }
}
