/*
 * Blocks the calling thread for a set time, returning early if the cancellation token is signaled.
 */
using TordaLor.Scaffolding;
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken cancel = default)
    {
        cancel.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(double milliseconds, CancellationToken cancel = default)
    {
        // Fractional milliseconds are truncated, so 2.9 waits 2 ms.
        cancel.WaitHandle.WaitOne((int) milliseconds);
    }
}
