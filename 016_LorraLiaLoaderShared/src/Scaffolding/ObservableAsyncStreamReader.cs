/*
 * Turns a gRPC streaming reader into an IObservable that allows exactly one subscriber. That
 * subscriber's subscription object owns a task and a cancellation source and tears them down on
 * Dispose. AsObservable supplies CancellationToken.None, so no outside token is involved.
 */
using System;
using System.Threading;
using Grpc.Core;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class AsyncStreamReaderExtensions
    {
        public static IObservable<T> AsObservable<T>(this IAsyncStreamReader<T> asyncStreamReader)
        {
            return new ObservableAsyncStreamReader<T>(asyncStreamReader, default(CancellationToken));
        }
    }

    public partial class ObservableAsyncStreamReader<T> : IObservable<T>
    {
        private readonly IAsyncStreamReader<T> _asyncStreamReader;
        private readonly CancellationToken _cancellationToken;
        private int _subscribed;

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // Interlocked.Exchange sets the flag atomically and returns the old value, so only the
            // first Subscribe, even among concurrent calls, sees 0. The flag is never reset, so
            // disposing a subscription does not permit another.
            if (0 != Interlocked.Exchange(ref _subscribed, 1))
            {
                throw new InvalidOperationException("ObservableAsyncStreamReader does not support multiple subscribers");
            }

            return new ObservableAsyncStreamReaderSubscription<T>(_asyncStreamReader, observer, _cancellationToken);
        }
    }

    public partial class ObservableAsyncStreamReaderSubscription<T> : IDisposable
    {
        private readonly System.Threading.Tasks.Task _task;
        private readonly CancellationTokenSource _tokenSource;

        private bool cancelInvoked;    // prevents redundant cancellation requests

        public void Dispose()
        {
            // Cancel is skipped when it was already requested, and it must run before Dispose,
            // because a disposed source can no longer be cancelled.
            if (!cancelInvoked)
            {
                if (!_tokenSource.IsCancellationRequested)
                {
                    _tokenSource.Cancel();
                }
            }

            _tokenSource.Dispose();
            // Task.Dispose throws unless the task has finished, so a task that is still running is
            // left undisposed.
            if (_task.IsCanceled || _task.IsCompleted || _task.IsFaulted)
            {
                _task.Dispose();
            }
        }
    }
}
