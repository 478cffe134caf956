/*
 * Blocks the calling thread for a timeout, waking early if the cancellation token is cancelled.
 */
using System;
using System.Threading;

namespace TordaLor.Services
{
    internal sealed class SleepProvider : ISleepProvider
    {
        public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default)
        {
            cancellationToken.WaitHandle.WaitOne(timeout);                        
        }

        public void Sleep(double timeoutMs, CancellationToken cancellationToken = default)
        {
            // The cast drops any fraction, so 1.9 ms waits 1 ms.
            cancellationToken.WaitHandle.WaitOne((int)timeoutMs);
        }
    }
}
