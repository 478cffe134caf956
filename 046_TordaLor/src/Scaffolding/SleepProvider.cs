/*
 * Blocks the caller up to a timeout on the token's wait handle, returning early on cancellation.
 */
using System;
using System.Threading;
using TordaLor.Services;

namespace TordaLor.Scaffolding;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default(CancellationToken))
    {
        cancellationToken.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(double millisecondsTimeout, CancellationToken cancellationToken = default(CancellationToken))
    {
        // The cast drops fractions: 2.9 ms waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int) millisecondsTimeout);
    }
}
