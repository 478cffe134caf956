/*
 * Blocks the calling thread on the token's wait handle. It returns once the timeout passes or the
 * token is cancelled.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = new CancellationToken())
    {
        cancellationToken.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(double millisecondsTimeout, CancellationToken cancellationToken = new CancellationToken())
    {
        // The cast truncates, so 2.9 waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int)millisecondsTimeout);
    }
}
