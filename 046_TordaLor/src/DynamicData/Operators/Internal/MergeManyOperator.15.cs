/*
 * Flattens a keyed change-set stream, together with the nested change sets that each of its items
 * selects, into one cache that is emitted to the subscriber. Every subscription builds its own
 * lock and cache. Each source item becomes an ItemSubscription that adds itself to the cache and
 * mirrors its nested changes into it. DisposeMany disposes that ItemSubscription when the item
 * leaves.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyOperator
{
    /// <summary>
    /// Shared by all instances and incremented atomically, so each subscription's lock gets a
    /// distinct name.
    /// </summary>
    private static long increment;

    public IObservable<IChangeSet<TDest, TKey>> MergeManyChangeSets<TDest, TKey>(IObservable<IChangeSet<TDest, TKey>> source, Func<TDest, IObservable<IChangeSet<TDest, TKey>>> selector,
        Func<TDest, TKey> keyResolver)
    {
        var mergeObservable = Observable.Create<IChangeSet<TDest, TKey>>(observer =>
        {
            return CreateMergeSubscription(observer);
        });

        return mergeObservable;

        IDisposable CreateMergeSubscription(IObserver<IChangeSet<TDest, TKey>> observer)
        {
            var observableAnchors = new CompositeDisposable();
            // One lock guards the source stream and every nested stream, so their writes to
            // observableCache never interleave.
            var cacheLockKey = new NamedLock($"Merge observable cache lock {Interlocked.Increment(ref increment)}");
            var observableCache = new SourceCache<TDest, TKey>(keyResolver).AddTo(observableAnchors);

            source
                .Synchronize(cacheLockKey)
                .Transform(itemDest => new ItemSubscription<TDest, TKey>(cacheLockKey, observableCache, itemDest, selector))
                .DisposeMany()
                .Subscribe()
                .AddTo(observableAnchors);
            
            // The subscriber sees the cache's change sets, where parents and nested items share
            // one key space.
            observableCache.Connect().Subscribe(observer).AddTo(observableAnchors);

            return observableAnchors;
        }
    }

    private sealed class ItemSubscription<TDest, TKey> : DisposableReactiveObject
    {
        private readonly TDest parent;

        public ItemSubscription(NamedLock cacheLock, SourceCache<TDest, TKey> dstCache, TDest parent, Func<TDest, IObservable<IChangeSet<TDest, TKey>>> selector)
        {
            this.parent = parent;

            // Nested items use the same key resolver, so a nested item with the parent's key
            // overwrites this entry.
            dstCache.AddOrUpdate(parent);

            selector(parent)
                .Synchronize(cacheLock)
                .OnItemRemoved(x => dstCache.Remove(x))
                .OnItemAdded(x => dstCache.AddOrUpdate(x))
                .OnItemUpdated((current, previous) => dstCache.AddOrUpdate(current))
                .Subscribe()
                .AddTo(Anchors);

            // Registered after the nested subscription, so on disposal OnItemRemoved first removes
            // the nested entries still present, then the parent entry is removed.
            Disposable.Create(() =>
            {
                dstCache.Remove(parent);
            }).AddTo(Anchors);
        }

        public TDest Parent => parent;
    }
}
