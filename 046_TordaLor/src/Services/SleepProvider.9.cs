/*
 * Blocks the calling thread for the delay and wakes early if the token is cancelled.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan delay, CancellationToken token = default)
    {
        token.WaitHandle.WaitOne(delay);
    }

    public void Sleep(double delay, CancellationToken token = default)
    {
        // The delay is read as milliseconds with its fraction truncated, so 2.9 gives 2.
        token.WaitHandle.WaitOne((int)delay);
    }
}
