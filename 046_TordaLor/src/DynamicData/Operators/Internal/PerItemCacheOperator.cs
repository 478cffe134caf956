/*
 * Merges a stream of parent items, and each parent's own child change stream, into one keyed cache
 * that the subscriber observes. Each subscription gets its own lock, which both the parent stream
 * and every child stream synchronize on, so their cache writes never interleave. Each parent item
 * is wrapped in a per-item object that adds the parent to the cache and mirrors its children into
 * it; disposing that object removes the parent again.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using log4net;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class PerItemCacheOperator
{
    private static long SequenceId;
    
    public IObservable<IChangeSet<TSource, TKey>> MergeManyChangeSets<TSource, TKey>(
        IObservable<IChangeSet<TSource, TKey>> parent,
        Func<TSource, IObservable<IChangeSet<TSource, TKey>>> onChildChange,
        Func<TSource, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TSource, TKey>>(observer =>
        {
            // The counter makes each lock name unique per subscription, e.g. the first is
            // "SwitchMany#1" and the next "SwitchMany#2".
            var namedLock = new NamedLock($"SwitchMany#{Interlocked.Increment(ref SequenceId)}");

            var subscriptions = new CompositeDisposable();

            var sourceCache = new SourceCache<TSource, TKey>(keySelector).AddTo(subscriptions);
            // DisposeMany disposes a wrapper when its parent is removed or the subscription ends,
            // which stops its child stream and removes the parent.
            parent.Synchronize(namedLock).Transform(Predicate).DisposeMany().Subscribe().AddTo(subscriptions);
            sourceCache.Connect().Subscribe(observer).AddTo(subscriptions);

            return subscriptions;

            ItemSubscription<TSource, TKey> Predicate(TSource item)
            {
                return new ItemSubscription<TSource, TKey>(namedLock, sourceCache, item, onChildChange);
            }
        });
    }

    private sealed class ItemSubscription<TSource, TKey> : DisposableReactiveObject
    {
        private readonly TSource parent;

        public ItemSubscription(
            NamedLock namedLock,
            SourceCache<TSource, TKey> sourceCache,
            TSource parent,
            Func<TSource, IObservable<IChangeSet<TSource, TKey>>> onChildChange)
        {
            this.parent = parent;

            // The parent enters the cache before its child stream is subscribed.
            sourceCache.AddOrUpdate(parent);

            onChildChange(parent)
                .Synchronize(namedLock)
                .OnItemRemoved(item => sourceCache.Remove(item))
                .OnItemAdded(item => sourceCache.AddOrUpdate(item))
                .OnItemUpdated((updated, _) => sourceCache.AddOrUpdate(updated))
            .Subscribe()
            .AddTo(Anchors);

            Disposable.Create(() => sourceCache.Remove(parent)).AddTo(Anchors);
        }

        public TSource Parent => parent;
    }
}
