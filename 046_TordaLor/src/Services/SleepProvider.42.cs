/*
 * Blocks the calling thread for a timeout, returning as soon as the token is cancelled.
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

    public void Sleep(double milliseconds, CancellationToken cancellationToken = default(CancellationToken))
    {
        // The cast truncates, so 2.9 ms waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int)milliseconds);
    }
}
