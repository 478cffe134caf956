/*
 * Blocks the calling thread until the timeout elapses or the token is cancelled, and returns early
 * without throwing on cancellation.
 */
using System;
using System.Threading;
using JetBrains.Annotations;

namespace TordaLor.Services
{
    internal sealed class SleepProvider : ISleepProvider
    {
        [Pure]
        public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default)
        {
            cancellationToken.WaitHandle.WaitOne(timeout);
        }

        [Pure]
        public void Sleep(double milliseconds, CancellationToken cancellationToken = default)
        {
            // The cast drops the fraction, so 2.9 waits 2 ms.
            cancellationToken.WaitHandle.WaitOne((int)milliseconds);
        }
    }
}
