/*
 * Blocks the calling thread for the given time, returning early once the token is cancelled.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan time, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(time);
    }

    public void Sleep(double milliseconds, CancellationToken cancellationToken = default)
    {
        // The cast truncates fractional milliseconds, so 2.9 waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int) milliseconds);
    }
}
