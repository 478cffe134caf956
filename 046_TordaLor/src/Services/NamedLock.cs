using System;
using System.Reactive.Disposables;
using System.Threading;

namespace TordaLor.Services;

/// <summary>
/// Lock object with a name, so a lock shows up readably in logs and in the debugger. Used as the
/// gate of lock statements and of Observable.Synchronize.
/// </summary>
public sealed class NamedLock
{
    public NamedLock(string name)
    {
        Name = name;
    }

    public string Name { get; }

    /// <summary>
    /// Takes the lock (waiting for it if needed) until the result is disposed.
    /// </summary>
    public IDisposable Enter()
    {
        Monitor.Enter(this);
        return Disposable.Create(() => Monitor.Exit(this));
    }

    public override string ToString() => $"NamedLock({Name})";
}
