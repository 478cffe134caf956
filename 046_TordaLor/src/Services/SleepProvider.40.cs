/*
 * Blocks the calling thread by waiting on the token's wait handle for the interval, so cancelling
 * the token ends the sleep early.
 */
using System;
using System.Threading;
using System.Threading.Channels;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Services;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan interval, CancellationToken sleepCancellationToken = default(CancellationToken))
    {
        sleepCancellationToken.WaitHandle.WaitOne(interval);
    }

    public void Sleep(double millseconds, CancellationToken sleepCancellationToken = default(CancellationToken))
    {
        // The int cast truncates fractions, so 2.9 becomes 2.
        sleepCancellationToken.WaitHandle.WaitOne((int)millseconds);
    }
}
