/*
 * Waits on the token's wait handle, returning when the timeout elapses or when the token is
 * cancelled, whichever comes first.
 */
using System;
using System.Threading;
using TordaLor.Modularity;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken token = default)
    {
        token.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(double timeoutMilliseconds, CancellationToken token = default)
    {
        // The cast drops the fraction, so 2.9 waits 2 ms.
        token.WaitHandle.WaitOne((int) timeoutMilliseconds);
    }
}
