/*
 * Flattens a stream of parent items into one shared cache that holds each parent plus every item
 * its child stream adds or updates, and publishes that cache's change sets to the subscriber. Each
 * source item is wrapped in a ChildCacheEntry, which inserts the parent, subscribes to the
 * factory's child stream and mirrors its adds, updates and removals into the shared cache.
 * Disposing an entry removes its parent and ends that child subscription. The source and every
 * child stream synchronize on one lock per subscription, so writes to the shared cache are
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ChildCacheOperators
{
    private static long instance;

    public IObservable<IChangeSet<TDestination, TKey>> MergeChildCaches<TDestination, TKey>(IObservable<IChangeSet<TDestination, TKey>> source, Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> factory, Func<TDestination, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TDestination, TKey>>(observer =>
        {
            var disposable = new CompositeDisposable();
            // The incremented counter gives every subscription a distinct lock name.
            var namedLock = new NamedLock($"TransformToNest_{Interlocked.Increment(ref instance)}");

            var nestedChildrenCache = new SourceCache<TDestination, TKey>(keySelector).AddTo(disposable);
            // The observer is attached before the source begins filling the cache.
            nestedChildrenCache
                .Connect()
                .Subscribe(observer)
                .AddTo(disposable);

            source
                .Synchronize(namedLock)
                .Transform(item => new ChildCacheEntry<TDestination, TKey>(namedLock, nestedChildrenCache, item, factory))
                .DisposeMany()
                .Subscribe()
                .AddTo(disposable);

            return disposable;
        });
    }

    private sealed class ChildCacheEntry<TDestination, TKey> : DisposableReactiveObject
    {
        private readonly TDestination value;

        public ChildCacheEntry(NamedLock namedLock, SourceCache<TDestination, TKey> cache, TDestination value,
            Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> factory)
        {
            this.value = value;
            cache.AddOrUpdate(value);
            // Runs when the entry is disposed; it removes the parent item.
            Disposable.Create(() => cache.Remove(value)).AddTo(Anchors);

            factory(value)
                .Synchronize(namedLock)
                .OnItemRemoved(x => cache.Remove(x))
                .OnItemAdded(x => cache.AddOrUpdate(x))
                .OnItemUpdated((y, x) => cache.AddOrUpdate(y))
                .Subscribe()
                .AddTo(Anchors);
        }

        public TDestination Parent => value;
    }
}
