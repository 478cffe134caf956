/*
 * Blocks the calling thread for a duration and returns early if the token is cancelled.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeSpan, CancellationToken token = default)
    {
        token.WaitHandle.WaitOne(timeSpan);
    }

    public void Sleep(double milliseconds, CancellationToken token = default)
    {
        // The cast truncates, so 2.9 waits 2 ms.
        token.WaitHandle.WaitOne((int)milliseconds);
    }
}
