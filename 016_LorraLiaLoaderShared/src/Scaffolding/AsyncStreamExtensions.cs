/*
 * Declares a generic IObservable and a generic IDisposable; neither keeps any state, and Dispose
 * does nothing.
 */
using System;
using Grpc.Core;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

public class AsyncStreamObservable<T> : IObservable<T>
{
    public IDisposable Subscribe(IObserver<T> observer)
    {
        return null;
    }
}

public class ScopeDisposable<T> : IDisposable
{
    public void Dispose()
    {
    }
}
