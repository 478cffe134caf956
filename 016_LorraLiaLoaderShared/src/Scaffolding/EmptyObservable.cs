/*
 * Subscribing returns a do-nothing subscription and never calls the observer, so nothing is ever
 * emitted.
 */
using System;

namespace LorraLia.Loader.Shared.Scaffolding;

public class ObservableStream<T> : IObservable<T>
{
    public IDisposable Subscribe(IObserver<T> observer)
    {
        return new Subscription<T>();
    }
}

public class Subscription<T> : IDisposable
{
    public void Dispose()
    {
    }
}
