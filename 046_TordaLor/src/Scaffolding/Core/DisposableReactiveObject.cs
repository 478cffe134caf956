using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using ReactiveUI;

namespace TordaLor.Scaffolding;

/// <summary>
/// Base of the reactive view-models and services: raises PropertyChanged, keeps every subscription
/// in Anchors and disposes them together with the object. ToString is built by FormatToString,
/// which derived classes extend.
/// </summary>
public abstract class DisposableReactiveObject : ReactiveObject, IDisposableReactiveObject
{
    public CompositeDisposable Anchors { get; } = new();

    public virtual void Dispose()
    {
        Anchors.Dispose();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Raises PropertyChanged for the given property (the caller's name by default).
    /// </summary>
    protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
        IReactiveObjectExtensions.RaisePropertyChanged(this, propertyName);
    }

    /// <summary>
    /// Assigns the field and raises PropertyChanged only when the value differs (default equality).
    /// Returns the new value.
    /// </summary>
    public TRet RaiseAndSetIfChanged<TRet>(ref TRet backingField, TRet newValue, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<TRet>.Default.Equals(backingField, newValue))
        {
            return newValue;
        }

        IReactiveObjectExtensions.RaisePropertyChanging(this, propertyName);
        backingField = newValue;
        IReactiveObjectExtensions.RaisePropertyChanged(this, propertyName);
        return newValue;
    }

    /// <summary>
    /// Raises PropertyChanged with each property name that the source emits, for as long as this
    /// object lives.
    /// </summary>
    protected void RaisePropertiesWhen(IObservable<string> propertyNames)
    {
        propertyNames.Subscribe(RaisePropertyChanged).AddTo(Anchors);
    }

    protected void EnsureNotDisposed()
    {
        if (Anchors.IsDisposed)
        {
            throw new ObjectDisposedException(ToString());
        }
    }

    protected virtual void FormatToString(ToStringBuilder builder)
    {
    }

    public override string ToString()
    {
        var builder = new ToStringBuilder(this);
        FormatToString(builder);
        return builder.ToString();
    }
}
