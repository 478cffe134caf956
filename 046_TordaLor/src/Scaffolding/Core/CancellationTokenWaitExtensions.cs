using System.Threading;

namespace TordaLor.Scaffolding;

public static class CancellationTokenWaitExtensions
{
    /// <summary>
    /// Blocks for the delay, or until the token is cancelled, which throws
    /// OperationCanceledException. A token that cannot be cancelled just sleeps.
    /// </summary>
    public static void WaitOrThrow(this CancellationToken cancellationToken, TimeSpan delay)
    {
        cancellationToken.ThrowIfCancellationRequested();
        if (!cancellationToken.CanBeCanceled)
        {
            Thread.Sleep(delay);
            return;
        }

        cancellationToken.WaitHandle.WaitOne(delay);
        cancellationToken.ThrowIfCancellationRequested();
    }
}
