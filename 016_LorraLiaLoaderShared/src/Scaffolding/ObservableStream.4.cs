/*
 * Puts a gRPC async stream reader behind IObservable; Subscribe returns a DisposableHandle holding
 * the observer.
 */
using System;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding;

public class ObservableStream<T> : IObservable<T>
{
    /// <summary>
    /// Set once in the constructor and never replaced.
    /// </summary>
    private readonly IAsyncStreamReader<T> reader;

    public ObservableStream(IAsyncStreamReader<T> reader)
    {
        this.reader = reader;
    }

    public IDisposable Subscribe(IObserver<T> observer) => new DisposableHandle<T>(observer);
}

public class DisposableHandle<T> : IDisposable
{
    private readonly IObserver<T> observer;

    public DisposableHandle(IObserver<T> observer)
    {
        this.observer = observer;
    }

    public void Dispose()
    {
        
    }
}
