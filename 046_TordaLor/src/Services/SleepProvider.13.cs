/*
 * Blocks the calling thread until the interval passes or the token is cancelled, whichever happens
 * first.
 */
using System;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Modularity;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan interval, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(interval);
    }

    public void Sleep(double interval, CancellationToken cancellationToken = default)
    {
        // The interval is in milliseconds and the cast truncates it, so 2.9 waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int) interval);
    }
}
