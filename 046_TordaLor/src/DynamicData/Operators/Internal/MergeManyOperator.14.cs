/*
 * Merges a keyed change-set stream with a child change-set stream produced for each of its items,
 * sending the combined result to the subscriber through one shared cache. Each subscription gets
 * its own lock, and the source and all child streams synchronize on it. A MergedItem wrapper adds
 * its parent item to the cache and mirrors its child stream's changes into the cache. Disposing
 * the wrapper drops its child subscription and removes the parent item.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyOperator
{
    /// <summary>
    /// Incremented atomically per subscription so each lock name is distinct.
    /// </summary>
    private static long Id;

    public IObservable<IChangeSet<TObject, TKey>> MergeMany<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> sourceStream,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> otherProducerFactory,
        Func<TObject, TKey> itemFactory)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(
            observer =>
            {
                var disposable = new CompositeDisposable();
                var namedLock = new NamedLock($"{nameof(MergeManyOperator)}:{Interlocked.Increment(ref Id)}");
                var cache = new SourceCache<TObject, TKey>(itemFactory).AddTo(disposable);

                // DisposeMany disposes a MergedItem when its source item is removed or replaced,
                // ending its child subscription.
                sourceStream.Synchronize(namedLock).Transform(key => new MergedItem<TObject, TKey>(namedLock, cache, key, otherProducerFactory)).DisposeMany().Subscribe().AddTo(disposable);
                cache.Connect().Subscribe(observer).AddTo(disposable);

                return disposable;
            }
        );
    }

    private sealed class MergedItem<TObject, TKey> : DisposableReactiveObject
    {
        public MergedItem(NamedLock namedLock, SourceCache<TObject, TKey> cache, TObject key,
            Func<TObject, IObservable<IChangeSet<TObject, TKey>>> factory)
        {
            Parent = key;
            cache.AddOrUpdate(key);
            // Child removals delete the item from the cache, while adds and updates both upsert it
            // under the key from itemFactory.
            factory(key).Synchronize(namedLock).OnItemRemoved(itm => cache.Remove(itm), true).OnItemAdded(itm => cache.AddOrUpdate(itm)).OnItemUpdated((itm, _) => cache.AddOrUpdate(itm)).Subscribe().AddTo(Anchors);
            // Removes the parent item from the cache when this wrapper is disposed.
            Disposable.Create(() => cache.Remove(key)).AddTo(Anchors);
        }

        public TObject Parent { get; }
    }
}
