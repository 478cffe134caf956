/*
 * Flattens a stream of parent items and each parent's own child change sets into one keyed cache,
 * which every subscriber sees as a single change stream. Each subscription builds its own lock,
 * output cache and disposables. Every parent is wrapped in a ChildCacheItem that adds the parent
 * and mirrors its children into the shared cache. Disposing the returned group stops everything.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using DynamicData.Kernel;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ChildCacheOperators
{
    /// <summary>
    /// Counter shared by all subscriptions so that each one gets a distinct lock name.
    /// </summary>
    private static long IdService;
    
    public IObservable<IChangeSet<TItem, TKey>> MergeChildCaches<TItem, TKey>(IObservable<IChangeSet<TItem, TKey>> source, Func<TItem, IObservable<IChangeSet<TItem, TKey>>> childFactory, Func<TItem, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TItem, TKey>>(observer =>
        {
            // The atomic increment keeps names unique across concurrent subscriptions; the first
            // subscription gets "SpawnMany_1".
            var namedLock = new NamedLock($"SpawnMany_{Interlocked.Increment(ref IdService)}");
            var anchors = new CompositeDisposable();
            var outputCache = new SourceCache<TItem, TKey>(keySelector).AddTo(anchors);

            // Subscribe() with no observer only drives the side effects. DisposeMany disposes a
            // wrapper when its parent leaves the source.
            source.Synchronize(namedLock).Transform(x => new ChildCacheItem<TItem, TKey>(namedLock, outputCache, x, childFactory)).DisposeMany().Subscribe().AddTo(anchors);
            outputCache.Connect().Subscribe(observer).AddTo(anchors);
            return anchors;
        });
    }

    private sealed class ChildCacheItem<TItem, TKey> : DisposableReactiveObject
    {
        public ChildCacheItem(NamedLock namedLock, SourceCache<TItem, TKey> outputCache, TItem item, Func<TItem, IObservable<IChangeSet<TItem, TKey>>> childFactory)
        {
            Parent = item;
            outputCache.AddOrUpdate(item);

            // Children take the same lock as the source, so their writes to outputCache never
            // interleave with parent writes.
            childFactory(item).Synchronize(namedLock).OnItemRemoved(child =>
            {
                outputCache.Remove(child);

            }).OnItemAdded(child =>
            {
                outputCache.AddOrUpdate(child);
            }).OnItemUpdated((newChild, oldChild) =>
            {
                outputCache.AddOrUpdate(newChild);
            }).Subscribe().AddTo(Anchors);
            // Runs when DisposeMany disposes this wrapper and takes the parent out of the output.
            Disposable.Create(() =>
            {
                outputCache.Remove(item);
            }).AddTo(Anchors);
        }

        public TItem Parent { get; }
    }
}
