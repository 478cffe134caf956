/*
 * Blocks the calling thread for a given time by waiting on the cancellation token's wait handle,
 * so cancellation ends the wait early.
 */
using System;
using System.Threading;

namespace TordaLor.Services
{
    internal sealed class WaitHandleSleepProvider : ISleepProvider
    {
        public void Sleep(TimeSpan timeSpan, CancellationToken cancellationToken = default)
        {
            cancellationToken.WaitHandle.WaitOne(timeSpan);
        }

        public void Sleep(double milliseconds, CancellationToken cancellationToken = default)
        {
            if (milliseconds <= 0.0)
            {
                cancellationToken.WaitHandle.WaitOne(0);
            }
            else
            {
                // Fractions round up with a 1 ms floor: 0.3 waits 1 ms and 2.5 waits 3 ms. Huge
                // values clamp to int.MaxValue.
                var sleepInterval = milliseconds >= int.MaxValue
                    ? int.MaxValue
                    : Math.Max(1, (int)Math.Ceiling(milliseconds));

                cancellationToken.WaitHandle.WaitOne(sleepInterval);
            }
        }
    }
}
