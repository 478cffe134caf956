/*
 * Merges a stream of parent items and each parent's own child change set into one keyed cache,
 * which the subscriber observes. Each parent becomes an entry that adds itself to the cache and
 * mirrors its children into it. Disposing the entry removes the parent and its children again.
 * Parent and child changes share one lock per subscription.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using TordaLor.Scaffolding;
using TordaLor.Services;
using DynamicData;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class PerKeyCacheOperator
{
    private static long lockCounter;

    public IObservable<IChangeSet<T, TKey>> MergeChangeSets<T, TKey>(
        IObservable<IChangeSet<T, TKey>> source,
        Func<T, IObservable<IChangeSet<T, TKey>>> childSelector,
        Func<T, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<T, TKey>>(observer =>
        {
            var anchors = new CompositeDisposable();
            // The counter gives each subscription's lock a distinct name.
            var itemLock = new NamedLock($"MergeChangeSets-{Interlocked.Increment(ref lockCounter)}");
            // Parents and children share one key space, so a child whose key equals another item's
            // key replaces it.
            var cache = new SourceCache<T, TKey>(keySelector).AddTo(anchors);

            source
                .Synchronize(itemLock)
                .Transform(x => new KeyedChildEntry<T, TKey>(itemLock, cache, x, childSelector))
                .DisposeMany()
                .Subscribe()
                .AddTo(anchors);

            cache.Connect().Subscribe(observer).AddTo(anchors);
            return anchors;
        });
    }

    private sealed class KeyedChildEntry<T, TKey> : DisposableReactiveObject
    {
        public KeyedChildEntry(
            NamedLock itemLock,
            SourceCache<T, TKey> cache,
            T parent,
            Func<T, IObservable<IChangeSet<T, TKey>>> childSelector)
        {
            Parent = parent;
            cache.AddOrUpdate(parent);
            Disposable.Create(() => cache.Remove(parent)).AddTo(Anchors);

            childSelector(parent)
                .Synchronize(itemLock)
                .OnItemRemoved(x => cache.Remove(x), true)
                .OnItemAdded(x => cache.AddOrUpdate(x))
                .OnItemUpdated((item, _) => cache.AddOrUpdate(item))
                .Subscribe()
                .AddTo(Anchors);
        }

        public T Parent { get; }
    }
}
