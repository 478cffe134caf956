/*
 * Blocks the calling thread until the timeout elapses or the token is cancelled, returning
 * silently either way.
 */
using System.Threading;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class SleepProvider : ISleepProvider
    {
        public void Sleep(System.TimeSpan timeout, System.Threading.CancellationToken cancellationToken = default)
        {
            cancellationToken.WaitHandle.WaitOne(timeout);
        }

        public void Sleep(double timeoutMs, System.Threading.CancellationToken cancellationToken = default)
        {
            // The cast truncates, so 2.9 waits 2 ms.
            cancellationToken.WaitHandle.WaitOne((int)timeoutMs);
        }
    }
}
