/*
 * Blocks the calling thread for a given time and wakes early if the token is cancelled.
 */
using System;
using System.Threading;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class SleepProvider : ISleepProvider
    {
        public void Sleep(TimeSpan timeSpan, CancellationToken cancellationToken = default)
        {
            cancellationToken.WaitHandle.WaitOne(timeSpan);
        }
        
        public void Sleep(double millisecondsTimeout, CancellationToken cancellationToken = default)
        {
            // The cast truncates, so 2.9 waits 2 ms.
            cancellationToken.WaitHandle.WaitOne((int) millisecondsTimeout);
        }
    }
}
