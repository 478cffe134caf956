/*
 * Blocks the thread for the timeout but returns early, without throwing, when the token is
 * cancelled.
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

    public void Sleep(double timeoutInMilliseconds, CancellationToken cancellationToken = default)
    {
        // Casting drops the fraction: 2.9 becomes 2 ms.
        cancellationToken.WaitHandle.WaitOne((int)timeoutInMilliseconds);
    }
}
