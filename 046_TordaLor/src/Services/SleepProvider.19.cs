/*
 * Blocks the calling thread for a timeout, returning early once the token is cancelled.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default(CancellationToken))
    {
        cancellationToken.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(double timeout, CancellationToken cancellationToken = default(CancellationToken))
    {
        // The double is truncated to whole milliseconds.
        cancellationToken.WaitHandle.WaitOne((int)timeout);
    }
}
