/*
 * Blocks the calling thread for a time span, returning early once the token is cancelled.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken token = default)
    {
        token.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(double milliseconds, CancellationToken token = default)
    {
        // The cast truncates, so 2.9 waits 2 ms.
        token.WaitHandle.WaitOne((int)milliseconds);
    }
}
