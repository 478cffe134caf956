/*
 * Blocks the calling thread on the token's wait handle, so cancelling the token ends the wait
 * early.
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

    public void Sleep(double milliseconds, CancellationToken token = default)
    {
        // The cast drops fractions, so 2.9 waits 2 ms.
        token.WaitHandle.WaitOne((int)milliseconds);
    }
}
