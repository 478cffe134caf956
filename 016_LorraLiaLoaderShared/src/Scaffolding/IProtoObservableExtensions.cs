/*
 * StreamObservable completes each subscriber at once without emitting any item, and returns a
 * disposable whose Dispose does nothing.
 */
using System;

namespace LorraLia.Loader.Shared.Scaffolding;

public class StreamObservable<T> : IObservable<T>
{
    public IDisposable Subscribe(IObserver<T> observer)
    {
        observer.OnCompleted();
        return new DisposableResource<T>();
    }
}

public class DisposableResource<T> : IDisposable
{
    public void Dispose()
    {
    }
}
