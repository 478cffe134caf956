using System;
using System.Threading.Tasks;

namespace TordaLor.Scaffolding;

public static class TaskCompletionSourceExtensions
{
    /// <summary>
    /// Completes the target with the first value of the source, or with its error (a cancellation
    /// cancels the target); a source that completes without a value fails the target.
    /// </summary>
    public static IDisposable PipeToTaskCompletionSource<T>(this IObservable<T> source, TaskCompletionSource<T> target)
    {
        return source.Subscribe(
            x => target.TrySetResult(x),
            e =>
            {
                if (e is OperationCanceledException cancelled)
                {
                    target.TrySetCanceled(cancelled.CancellationToken);
                }
                else
                {
                    target.TrySetException(e);
                }
            },
            () => target.TrySetException(new InvalidOperationException("Sequence completed without a value")));
    }
}
