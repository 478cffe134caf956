/*
 * Sleeps for a given time, waking early if the token is cancelled.
 */
using System;
using System.Threading;

namespace TordaLor.Services
{
    internal sealed class ThreadSleepProvider : ISleepProvider
    {
        public void Sleep(TimeSpan sleepTime, CancellationToken token = default)
        {
            token.WaitHandle.WaitOne(sleepTime);
        }
        
        public void Sleep(double milliseconds, CancellationToken token = default)
        {
            // The cast truncates the fraction, so 1.9 ms waits 1 ms.
            token.WaitHandle.WaitOne((int)milliseconds);
        }
    }
}
