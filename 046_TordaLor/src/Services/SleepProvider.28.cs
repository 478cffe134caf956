/*
 * Blocks the calling thread for a timeout, waking early if the token is cancelled.
 */
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(System.TimeSpan millisecondsTimeout, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(millisecondsTimeout);
    }

    public void Sleep(double millisecondsTimeout, CancellationToken cancellationToken = default)
    {
        // The cast drops fractions: 2.9 waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int) millisecondsTimeout);
    }
}
