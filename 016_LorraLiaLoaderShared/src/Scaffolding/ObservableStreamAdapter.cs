/*
 * Subscribe hands back a new DisposableHandle<T> for each observer, and disposing that handle does
 * nothing.
 */
using System;
using System.Collections.Concurrent;

namespace LorraLia.Loader.Shared.Scaffolding;

public class ObservableStreamAdapter<T> : IObservable<T>
{
    public IDisposable Subscribe(IObserver<T> observer)
    {
        return new DisposableHandle<T>();
    }
}
