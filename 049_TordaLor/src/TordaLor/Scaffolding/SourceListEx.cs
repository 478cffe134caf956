using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using DynamicData.Binding;
using DynamicData;

namespace TordaLor.Scaffolding;

/// <summary>
/// A DynamicData source list to hold as a field: created with new(), read as an
/// IObservableList, disposed with its owner's anchors.
/// </summary>
public sealed class SourceListEx<T> : ISourceListEx<T>
{
    private readonly SourceList<T> list = new();
    private readonly ObservableCollectionExtended<T> collection = new();
    private readonly IDisposable collectionBinding;

    public SourceListEx()
    {
        collectionBinding = list.Connect().Bind(collection).Subscribe();
        Collection = new ReadOnlyObservableCollectionEx<T>(collection);
    }

    public IReadOnlyObservableCollection<T> Collection { get; }

    public event NotifyCollectionChangedEventHandler CollectionChanged
    {
        add => collection.CollectionChanged += value;
        remove => collection.CollectionChanged -= value;
    }

    public IEnumerator<T> GetEnumerator() => list.Items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public IReadOnlyList<T> Items => list.Items;

    public int Count => list.Count;

    public IObservable<int> CountChanged => list.CountChanged;

    public IObservable<IChangeSet<T>> Connect(Func<T, bool> predicate = null) => list.Connect(predicate);

    public IObservable<IChangeSet<T>> Preview(Func<T, bool> predicate = null) => list.Preview(predicate);

    public void Edit(Action<IExtendedList<T>> updateAction) => list.Edit(updateAction);

    public void Dispose()
    {
        collectionBinding.Dispose();
        list.Dispose();
    }
}
