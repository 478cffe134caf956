/*
 * Blocks until the timeout passes or the token is cancelled. A millisecond value of 2.9 is
 * truncated to 2.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken token = default)
    {
        token.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(double milliseconds, CancellationToken token = default)
    {
        token.WaitHandle.WaitOne((int)milliseconds);
    }
}
