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
        // Zero or negative delays do not wait; fractions round up and huge values clamp to
        // int.MaxValue, e.g. 0.2 waits 1 ms. A cancelled token returns at once.
        cancellationToken.WaitHandle.WaitOne(milliseconds <= 0 ? 0 : (int)Math.Min(int.MaxValue, Math.Ceiling(milliseconds)));
    }
}
