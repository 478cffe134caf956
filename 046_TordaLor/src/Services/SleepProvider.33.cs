/*
 * Blocks the calling thread for a timeout, returning early if the given token is cancelled.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider {
    public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = new CancellationToken()) { 
        cancellationToken.WaitHandle.WaitOne(timeout);
    }
    public void Sleep(double timeoutMs, CancellationToken cancellationToken = new CancellationToken()) { 
        // The cast drops the fraction, so 1.9 ms waits 1 ms.
        cancellationToken.WaitHandle.WaitOne((int) timeoutMs);
    }
}
