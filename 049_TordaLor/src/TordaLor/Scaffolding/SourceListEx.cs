using System;
using System.Collections.Generic;
using DynamicData;

namespace TordaLor.Scaffolding;

/// <summary>
/// A DynamicData source list to hold as a field: created with new(), read as an
/// IObservableList, disposed with its owner's anchors.
/// </summary>
public sealed class SourceListEx<T> : ISourceList<T>
{
    private readonly SourceList<T> list = new();

    public IReadOnlyList<T> Items => list.Items;

    public int Count => list.Count;

    public IObservable<int> CountChanged => list.CountChanged;

    public IObservable<IChangeSet<T>> Connect(Func<T, bool> predicate = null) => list.Connect(predicate);

    public IObservable<IChangeSet<T>> Preview(Func<T, bool> predicate = null) => list.Preview(predicate);

    public void Edit(Action<IExtendedList<T>> updateAction) => list.Edit(updateAction);

    public void Dispose() => list.Dispose();
}
