/*
 * Sleeping is done by waiting on the token's wait handle, so cancellation ends the wait early.
 */
using System;
using System.Threading;
using TordaLor.Modularity;

namespace TordaLor.Services;

internal sealed class ThreadSleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan time, CancellationToken token = default)
    {
        token.WaitHandle.WaitOne(time);
    }

    public void Sleep(double timeMs, CancellationToken token = default)
    {
        // The cast truncates fractional milliseconds, so 2.9 waits 2.
        token.WaitHandle.WaitOne((int)timeMs);
    }
}
