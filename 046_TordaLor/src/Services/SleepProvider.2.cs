/*
 * Blocks the calling thread for a period and wakes early once the cancellation token is signalled.
 */
using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan period, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(period);
    }

    public void Sleep(double periodMs, CancellationToken cancellationToken = default)
    {
        if (periodMs <= 0)
        {
            cancellationToken.WaitHandle.WaitOne(0);
            return;
        }

        // Rounds up to whole milliseconds, with at least 1 and at most int.MaxValue, so 2.3
        // becomes 3 and 0.2 becomes 1.
        var periodInt = periodMs >= int.MaxValue ? int.MaxValue : Math.Max(1, (int)Math.Ceiling(periodMs));
        cancellationToken.WaitHandle.WaitOne(periodInt);
    }
}
