/*
 * Ends an AsyncStreamSubscription: Dispose cancels the read if it is still running, then releases
 * the token source and the read task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

public partial class AsyncStreamSubscription<T> : IDisposable
{
    private readonly Task readTask;
    private readonly CancellationTokenSource cancellationTokenSource;
    private bool isCompleted;

    public void Dispose()
    {
        // Cancelling is skipped once reading has completed or cancellation has already been
        // requested.
        if (!isCompleted && cancellationTokenSource.IsCancellationRequested == false)
        {
            cancellationTokenSource.Cancel();
        }

        cancellationTokenSource.Dispose();
        // Task.Dispose throws for an unfinished task, so a read task that is still running is left
        // undisposed.
        if (readTask.IsCanceled || readTask.IsCompleted || readTask.IsFaulted)
        {
            readTask.Dispose();
        }
    }
}
