/*
 * Blocks the calling thread for a duration and wakes early once the cancellation token is
 * signalled.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan sleepDuration, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(sleepDuration);
    }

    public void Sleep(double sleepDuration, CancellationToken cancellationToken = default)
    {
        // The double is read as milliseconds and truncated, so 2.9 waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int)sleepDuration);
    }
}
