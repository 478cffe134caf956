using DynamicData;

namespace TordaLor.Scaffolding;

/// <summary>
/// Source cache handed around under its own interface, so holders can be given other implementations.
/// </summary>
public interface ISourceCacheEx<TObject, TKey> : ISourceCache<TObject, TKey>
    where TObject : notnull
    where TKey : notnull
{
}

/// <summary>
/// Source cache keyed by the given selector.
/// </summary>
public sealed class SourceCacheEx<TObject, TKey> : ISourceCacheEx<TObject, TKey>
    where TObject : notnull
    where TKey : notnull
{
    private readonly SourceCache<TObject, TKey> cache;

    public SourceCacheEx(Func<TObject, TKey> keySelector)
    {
        cache = new SourceCache<TObject, TKey>(keySelector);
    }

    public int Count => cache.Count;

    public IObservable<int> CountChanged => cache.CountChanged;

    public IReadOnlyList<TObject> Items => cache.Items;

    public IReadOnlyList<TKey> Keys => cache.Keys;

    public IReadOnlyDictionary<TKey, TObject> KeyValues => cache.KeyValues;

    public Func<TObject, TKey> KeySelector => cache.KeySelector;

    public IObservable<IChangeSet<TObject, TKey>> Connect(Func<TObject, bool> predicate = null, bool suppressEmptyChangeSets = true) => cache.Connect(predicate, suppressEmptyChangeSets);

    public IObservable<IChangeSet<TObject, TKey>> Preview(Func<TObject, bool> predicate = null) => cache.Preview(predicate);

    public IObservable<Change<TObject, TKey>> Watch(TKey key) => cache.Watch(key);

    public global::DynamicData.Kernel.Optional<TObject> Lookup(TKey key) => cache.Lookup(key);

    public void Edit(Action<ISourceUpdater<TObject, TKey>> updateAction) => cache.Edit(updateAction);

    public void Dispose() => cache.Dispose();
}
