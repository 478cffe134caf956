/*
 * Turns a subscribe function into an IObservable. Each Subscribe call hands the observer to the
 * function and returns whatever disposable the function gives back.
 */
using System;

namespace LorraLia.Loader.Shared.Scaffolding;

/// <summary>
/// Usa anónimo Observable.
/// </summary>
public class AnonymousObservable<T> : IObservable<T>
{
    private readonly Func<IObserver<T>, IDisposable> _subscribe;

    public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
    {
        this._subscribe = subscribe;
    }

    public IDisposable Subscribe(IObserver<T> observer)
    {
        return this._subscribe(observer);
    }
}
