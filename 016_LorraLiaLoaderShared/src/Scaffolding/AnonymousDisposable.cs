/*
 * Turns an action plus a stored argument into an IDisposable. Dispose passes the argument to the
 * action, and it does so again on every further Dispose call.
 */
using System;

namespace LorraLia.Loader.Shared.Scaffolding;

public class AnonymousDisposable<T> : IDisposable
{
    private readonly Action<T> _dispose;
    private readonly T _disposable;

    public AnonymousDisposable(Action<T> dispose, T disposable)
    {
        this._dispose = dispose;
        this._disposable = disposable;
    }

    public void Dispose()
    {
        this._dispose(this._disposable);
    }
}
