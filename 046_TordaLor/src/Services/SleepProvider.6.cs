using System;
using System.Threading;

namespace TordaLor.Services;

/// <summary>
/// Sleeps block on the cancellation token's wait handle, so cancelling ends the wait early without
/// throwing.
/// </summary>
internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(double milliseconds, CancellationToken cancellationToken = default)
    {
        // The cast truncates, so 2.9 waits 2 milliseconds.
        cancellationToken.WaitHandle.WaitOne((int) milliseconds);
    }
}
