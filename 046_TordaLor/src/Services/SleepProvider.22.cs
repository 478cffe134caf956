/*
 * Blocks the calling thread for the given time by waiting on the cancellation token's handle, so
 * cancelling ends the wait early and throws nothing.
 */
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(System.TimeSpan span, CancellationToken token = default(CancellationToken))
    {
        token.WaitHandle.WaitOne(span);
    }

    public void Sleep(double duration, CancellationToken token = default(CancellationToken))
    {
        token.WaitHandle.WaitOne((int) duration);
    }
}
