/*
 * Blocks the calling thread until the timeout elapses or the token is cancelled, whichever comes
 * first.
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

    public void Sleep(double millisecondsTimeout, CancellationToken cancellationToken = default)
    {
        // The cast truncates, so 2.9 ms waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int)millisecondsTimeout);
    }
}
