/*
 * Blocks the calling thread for a delay and wakes early, without an exception, when the token is
 * cancelled.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan delay, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(delay);
    }

    public void Sleep(double milliseconds, CancellationToken cancellationToken = default)
    {
        // The cast truncates, so 2.9 waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int) milliseconds);
    }
}
