/*
 * Blocks the calling thread for the given time by waiting on the token's wait handle, so
 * cancelling the token ends the wait early without throwing.
 */
using System;
using System.Threading;

namespace TordaLor.Services
{
    internal sealed class SleepProvider : ISleepProvider
    {
        public void Sleep(TimeSpan interval, CancellationToken cancellationToken = default)
        {
            cancellationToken.WaitHandle.WaitOne(interval);
        }

        public void Sleep(double msec, CancellationToken cancellationToken = default)
        {
            // The cast drops the fraction, so 2.9 waits 2 ms.
            cancellationToken.WaitHandle.WaitOne((int)msec);
        }
    }
}
