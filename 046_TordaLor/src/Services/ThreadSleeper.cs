/*
 * Sleeps by waiting on the token's wait handle, so cancellation ends the wait early; the double
 * overload truncates to whole milliseconds.
 */
using System;
using System.Threading;
using Activator = System.Activator;

namespace TordaLor.Services;

internal sealed class ThreadSleeper : ISleepProvider
{
    public void Sleep(TimeSpan period, CancellationToken token = default)
    {
        token.WaitHandle.WaitOne(period);
    }

    public void Sleep(double period, CancellationToken token = default)
    {
        token.WaitHandle.WaitOne((int)period);
    }
}
