using System;
using System.Threading;
using System.Threading.Tasks;

namespace LorraLia.Web.Shared.Scaffolding;

public static partial class WaitHandleExtensions
{
    /// <summary>
    /// Waits on the thread pool, so no thread is blocked. The handle is checked before the token,
    /// so a signalled handle wins over an already canceled token.
    /// </summary>
    private static async Task<bool> DoAsyncWait(this CancellationToken cancellationToken, WaitHandle handle, int millisecondsTimeout)
    {
        ArgumentNullException.ThrowIfNull(handle);
        if (handle.WaitOne(0))
        {
            return true;
        }

        cancellationToken.ThrowIfCancellationRequested();
        var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        var registration = ThreadPool.RegisterWaitForSingleObject(handle, (state, timedOut) => ((TaskCompletionSource<bool>)state!).TrySetResult(!timedOut), completion, millisecondsTimeout, executeOnlyOnce: true);
        try
        {
            await using (cancellationToken.Register(() => completion.TrySetCanceled(cancellationToken)))
            {
                return await completion.Task.ConfigureAwait(false);
            }
        }
        finally
        {
            registration.Unregister(null);
        }
    }
}
