/*
 * Wraps a gRPC async stream reader as an IObservable that accepts a single subscriber. Subscribe
 * passes the reader, the observer and the token to an AsyncStreamSubscription, which does the
 * reading.
 */
using System;
using System.Threading;
using Grpc.Core;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

public partial class AsyncStreamObservable<T> : IObservable<T>
{
    private readonly IAsyncStreamReader<T> reader;

    private readonly CancellationToken cancellationToken;

    private int isSubscribed;

    public IDisposable Subscribe(IObserver<T> observer)
    {
        // Interlocked.Exchange sets the flag and returns its old value in one atomic step, so only
        // one of two racing callers sees 0. The other throws, because a forward-only reader cannot
        // feed two observers.
        if (Interlocked.Exchange(ref isSubscribed, 1) != 0)
        {
            throw new InvalidOperationException("Already subscribed");
        }

        return new AsyncStreamSubscription<T>(reader, observer, cancellationToken);
    }
}
