/*
 * Sleeps by waiting on the token's wait handle, so cancellation ends the wait early without
 * throwing.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class ThreadSleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(double milliseconds, CancellationToken cancellationToken = default)
    {
        // The cast drops any fraction, so 2.9 waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int) milliseconds);
    }
}
