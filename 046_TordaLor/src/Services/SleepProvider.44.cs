/*
 * Blocks the calling thread for the given time and wakes early once the token is cancelled; the
 * double overload truncates fractional milliseconds.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan waitAmount, CancellationToken token = default)
    {
        token.WaitHandle.WaitOne(waitAmount);
    }

    public void Sleep(double waitAmountMs, CancellationToken token = default)
    {
        token.WaitHandle.WaitOne((int)waitAmountMs);
    }
}
