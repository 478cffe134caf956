/*
 * Sleeps by waiting on the cancellation token's wait handle, so cancelling ends the wait early;
 * the double overload rounds the delay up to whole milliseconds.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class WaitHandleSleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan delay, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(delay);
    }

    public void Sleep(double millisecondsDelay, CancellationToken cancellationToken = default)
    {
        if (millisecondsDelay <= 0)
        {
            cancellationToken.WaitHandle.WaitOne(0);
            return;
        }
        // For example, 0.2 rounds up to 1 and 2.3 to 3.
        var ms = millisecondsDelay >= int.MaxValue ? int.MaxValue : Math.Max(1, (int)Math.Ceiling(millisecondsDelay));
        cancellationToken.WaitHandle.WaitOne(ms);
    }
}
