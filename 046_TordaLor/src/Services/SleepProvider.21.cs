/*
 * Blocks for a duration by waiting on the token's wait handle, so cancellation ends the wait
 * early.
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

    public void Sleep(double time, CancellationToken cancellationToken = default)
    {
        // Milliseconds, truncated by the cast: 12.9 waits 12 ms.
        cancellationToken.WaitHandle.WaitOne((int)time);
    }
}
