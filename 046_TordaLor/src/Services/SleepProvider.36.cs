/*
 * Sleeps by waiting on the token's wait handle, so cancellation ends the wait early; fractional
 * milliseconds are truncated.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan sleepTime, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(sleepTime);
    }

    public void Sleep(double milliseconds, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne((int) milliseconds);
    }
}
