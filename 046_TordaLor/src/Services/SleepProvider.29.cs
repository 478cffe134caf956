/*
 * Sleeps by waiting on the token's wait handle, so cancelling ends the wait early without
 * throwing.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan span, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(span);
    }

    public void Sleep(double milliseconds, CancellationToken cancellationToken = default)
    {
        // The cast truncates, so 2.9 waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int)milliseconds);
    }
}
