using System;
using System.ComponentModel;
using System.Reactive.Disposables;

namespace TordaLor.Scaffolding;

/// <summary>
/// Object that notifies about property changes and owns the subscriptions in Anchors, which are
/// released when it is disposed.
/// </summary>
public interface IDisposableReactiveObject : IDisposable, INotifyPropertyChanged
{
    CompositeDisposable Anchors { get; }
}
