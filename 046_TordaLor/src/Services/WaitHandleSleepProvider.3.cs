using System;
using System.Threading;

namespace TordaLor.Services;

internal sealed class WaitHandleSleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default(CancellationToken))
    {
        cancellationToken.WaitHandle.WaitOne(timeout);
    }
    public void Sleep(double milliseconds, CancellationToken cancellationToken = default(CancellationToken))
    {
        // The cast drops the fraction, so 2.7 waits 2 ms; a cancelled token returns at once.
        cancellationToken.WaitHandle.WaitOne((int)milliseconds);
    }
}
