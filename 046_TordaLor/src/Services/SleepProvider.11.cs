/*
 * Blocks for a timeout by waiting on the token's wait handle, so cancellation ends it early.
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

    public void Sleep(double millisecondsTimeout, CancellationToken token = default)
    {
        // The cast truncates: 2.9 ms waits 2 ms.
        token.WaitHandle.WaitOne((int) millisecondsTimeout);
    }
}
