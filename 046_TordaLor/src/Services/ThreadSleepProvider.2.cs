/*
 * Blocks the calling thread for a given time and returns early, without throwing, once the token
 * is cancelled.
 */
using System;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Native;

namespace TordaLor.Services
{
    internal sealed class ThreadSleepProvider : ISleepProvider
    {
        public void Sleep(TimeSpan sleepDuration, CancellationToken token = default)
        {
            token.WaitHandle.WaitOne(sleepDuration);
        }

        public void Sleep(double sleepDuration, CancellationToken token = default)
        {
            // The double is taken as milliseconds and truncated, so 2.9 waits 2 ms.
            token.WaitHandle.WaitOne((int)sleepDuration);
        }
    }
}
