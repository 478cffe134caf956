/*
 * Sleeps by waiting on the cancellation token's wait handle, so cancelling ends the sleep early.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class DefaultSleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(double timeoutMs, CancellationToken cancellationToken = default)
    {
        // The cast drops the fraction, so 2.7 ms waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int)timeoutMs);
    }
}
