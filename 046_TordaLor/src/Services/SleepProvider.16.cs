/*
 * Blocks the calling thread until the timeout ends or the token is cancelled, and returns quietly
 * either way.
 */
using System;
using System.Threading;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(double timeoutMs, CancellationToken cancellationToken = default)
    {
        // The int cast truncates fractions, so 2.9 waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int)timeoutMs);
    }
}
