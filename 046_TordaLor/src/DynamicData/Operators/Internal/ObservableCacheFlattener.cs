/*
 * Merges a keyed change stream of parent items with the change streams that each parent yields
 * into one cache, so subscribers see parents and their children as a single keyed collection.
 * Every subscription builds its own cache and lock. The outer stream wraps each parent in an
 * ItemSubscription, which mirrors that parent's inner stream into the cache. Outer and inner
 * streams synchronize on the same lock, so their writes to the cache are serialized.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;
using System.Threading;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ObservableCacheFlattener
{
    private static long counter;

    public IObservable<IChangeSet<TTarget, TKey>> FlattenCacheChanges<TTarget, TKey>(
        IObservable<IChangeSet<TTarget, TKey>> source,
        Func<TTarget, IObservable<IChangeSet<TTarget, TKey>>> itemSelector,
        Func<TTarget, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TTarget, TKey>>(observer =>
        {
            var disposable = new CompositeDisposable();

            // Interlocked.Increment gives every subscription a distinct lock name, even when
            // subscribers connect on different threads.
            var namedLock = new NamedLock($"TransformMany_{Interlocked.Increment(ref counter)}");
            var itemCache = new SourceCache<TTarget, TKey>(keySelector).AddTo(disposable);
            // DisposeMany disposes an ItemSubscription when its parent is removed or replaced,
            // which ends its inner subscription and removes the parent from the cache.
            source
                .Synchronize(namedLock)
                .Transform(
                    sourceTrackedItem => new ItemSubscription<TTarget, TKey>(namedLock, itemCache, sourceTrackedItem, itemSelector))
                .DisposeMany()
                .Subscribe()
                .AddTo(disposable);

            itemCache.Connect()
                .Subscribe(observer)
                .AddTo(disposable);

            return disposable;
        });
    }

    private sealed class ItemSubscription<TTarget, TKey> : DisposableReactiveObject
    {
        public ItemSubscription(
            NamedLock namedLock,
            SourceCache<TTarget, TKey> itemCache,
            TTarget item,
            Func<TTarget, IObservable<IChangeSet<TTarget, TKey>>> itemSelector)
        {
            Parent = item;

            void RemoveItem(TTarget removed)
            {
                itemCache.Remove(removed);
            }

            void AddOrUpdateItem(TTarget added)
            {
                itemCache.AddOrUpdate(added);
            }

            void ReplaceItem(TTarget current, TTarget previous)
            {
                itemCache.AddOrUpdate(current);
            }

            itemSelector
                .Invoke(item)
                .Synchronize(namedLock)
                .OnItemRemoved(RemoveItem)
                .OnItemAdded(AddOrUpdateItem)
                .OnItemUpdated(ReplaceItem)
                .Subscribe()
                .AddTo(Anchors);

            Disposable.Create(() => itemCache.Remove(item))
                .AddTo(Anchors);

            // The parent is added after the inner subscription starts, so if the inner stream
            // emits at once, a child with the parent's key is overwritten by the parent.
            itemCache.AddOrUpdate(item);
        }

        public TTarget Parent { get; }
    }
}
