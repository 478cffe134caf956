using System;
using System.Collections.Generic;
using DynamicData;
using DynamicData.Kernel;

namespace TordaLor.Scaffolding;

/// <summary>
/// Source cache with an optional parent: the items are its own, and a key it does not hold is looked up in the
/// parent (e.g. an item's variables fall back to those of its folder).
/// </summary>
public sealed class HierarchicalSourceCache<TObject, TKey> : IHierarchicalSourceCache<TObject, TKey> where TKey : notnull
{
    private readonly SourceCache<TObject, TKey> items;

    public HierarchicalSourceCache(Func<TObject, TKey> keySelector)
    {
        items = new SourceCache<TObject, TKey>(keySelector);
    }

    public IObservableCache<TObject, TKey> Parent { get; set; }

    public int Count => items.Count;
    public IReadOnlyList<TObject> Items => items.Items;
    public IReadOnlyList<TKey> Keys => items.Keys;
    public IReadOnlyDictionary<TKey, TObject> KeyValues => items.KeyValues;
    public IObservable<int> CountChanged => items.CountChanged;
    public Func<TObject, TKey> KeySelector => items.KeySelector;

    public IObservable<IChangeSet<TObject, TKey>> Connect(Func<TObject, bool> predicate = null, bool suppressEmptyChangeSets = true) => items.Connect(predicate, suppressEmptyChangeSets);
    public IObservable<IChangeSet<TObject, TKey>> Preview(Func<TObject, bool> predicate = null) => items.Preview(predicate);
    public IObservable<Change<TObject, TKey>> Watch(TKey key) => items.Watch(key);
    public void Edit(Action<ISourceUpdater<TObject, TKey>> updateAction) => items.Edit(updateAction);

    public Optional<TObject> Lookup(TKey key)
    {
        var result = items.Lookup(key);
        return result.HasValue || Parent == null ? result : Parent.Lookup(key);
    }

    public void Dispose() => items.Dispose();
}
