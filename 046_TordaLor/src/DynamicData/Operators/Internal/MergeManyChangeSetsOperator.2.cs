/*
 * Flattens a keyed stream of parent items, together with the child items that the factory builds
 * for each parent, into one cache whose change sets reach the subscriber. Each parent gets an
 * ItemSubscription that puts the parent and its children into the shared cache and takes them out
 * again on disposal. One lock per subscription serializes the source and all child streams.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyChangeSetsOperator
{
    /// <summary>
    /// Static and shared by every subscription, so each lock gets a distinct name.
    /// </summary>
    private static long counter;

    public IObservable<IChangeSet<TObject, TKey>> MergeManyChangeSets<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> factory,
        Func<TObject, TKey> keyFactory)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(observer =>
        {
            var disposable = new CompositeDisposable();
            var asyncLock = new NamedLock($"DisposeManyAndCreateChildren-{Interlocked.Increment(ref counter)}");
            var childrenCache = new SourceCache<TObject, TKey>(keyFactory).AddTo(disposable);

            childrenCache.Connect().Subscribe(observer).AddTo(disposable);
            // DisposeMany disposes an ItemSubscription when its parent is removed or replaced,
            // which takes that parent out of the cache.
            source.Synchronize(asyncLock)
               .Transform(x => new ItemSubscription<TObject, TKey>(asyncLock, childrenCache, x, factory))
               .DisposeMany()
               .Subscribe()
               .AddTo(disposable);

            return disposable;
        });
    }

    private sealed class ItemSubscription<TObject, TKey> : DisposableReactiveObject
    {
        private readonly TObject parent;

        public ItemSubscription(
            NamedLock asyncLock,
            SourceCache<TObject, TKey> childrenCache,
            TObject parent,
            Func<TObject, IObservable<IChangeSet<TObject, TKey>>> factory)
        {
            this.parent = parent;
            factory(parent).Synchronize(asyncLock)
               .OnItemRemoved(x => childrenCache.Remove(x), true)
               .OnItemAdded(attendee => childrenCache.AddOrUpdate(attendee))
               .OnItemUpdated((newValue, oldValue) => childrenCache.AddOrUpdate(newValue))
               .Subscribe()
               .AddTo(Anchors);
            // Removing by the parent itself relies on the cache's keyFactory to find the entry.
            Disposable.Create(() => childrenCache.Remove(parent))
               .AddTo(Anchors);
            // Items share one key space, so a child with the parent's key overwrites it.
            childrenCache.AddOrUpdate(parent);
        }

        public TObject Parent => parent;
    }
}
