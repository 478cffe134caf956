/*
 * Blocks the calling thread until the timeout passes or the token is cancelled, and returns either
 * way without throwing.
 */
using System;
using System.Threading;

namespace TordaLor.Services
{
    internal sealed class SleepProvider : ISleepProvider
    {
        public void Sleep(TimeSpan timeout, CancellationToken token = default)
        {
            token.WaitHandle.WaitOne(timeout);
        }

        public void Sleep(double seconds, CancellationToken token = default)
        {
            token.WaitHandle.WaitOne((int)seconds);
        }
    }
}
