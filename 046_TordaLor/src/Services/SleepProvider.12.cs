/*
 * Blocks for a timeout by waiting on the token's wait handle, so cancelling the token ends the
 * sleep early.
 */
using System;
using System.Threading;
using TordaLor.Modularity;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(double timeoutInMilliseconds, CancellationToken cancellationToken = default)
    {
        // The cast drops fractions, so 2.9 waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int) timeoutInMilliseconds);
    }
}
