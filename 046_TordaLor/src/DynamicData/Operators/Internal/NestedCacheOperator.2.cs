/*
 * Flattens a parent stream and each parent's child stream into one keyed cache and republishes
 * that cache's changes to each subscriber. Every subscription gets its own cache and lock. A
 * per-parent scope adds the parent, mirrors its child changes, and removes the parent again when
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using DynamicData.Kernel;
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class NestedCacheOperator
{
    /// <summary>
    /// Shared across all subscriptions; Interlocked keeps lock names distinct even under concurrent
    /// subscribes.
    /// </summary>
    private static long nextId;

    public IObservable<IChangeSet<TItem, TId>>
        CreateNestedCache<TItem, TId>(IObservable<IChangeSet<TItem, TId>> sourceObservable, Func<TItem, IObservable<IChangeSet<TItem, TId>>> childClassSelector, Func<TItem, TId> keySelector)
    {
        return Observable.Create<IChangeSet<TItem, TId>>(delegate(System.IObserver<IChangeSet<TItem, TId>> observer)
        {
            // One lock guards both the parent stream and every child stream, so their cache writes
            // never interleave.
            var syncLock = new NamedLock($"Hierarchical_add_or_update_lock: {Interlocked.Increment(ref nextId)}");
            var disposable = new CompositeDisposable();
            var cache = new SourceCache<TItem, TId>(keySelector).AddTo(disposable);
            // Subscribed only for side effects; DisposeMany disposes a parent's scope when that
            // parent is removed or replaced, or on teardown.
            sourceObservable
                .Synchronize(syncLock)
                .Transform(item => new CacheItemScope<TItem, TId>(syncLock, cache, item, childClassSelector))
                .DisposeMany()
                .Subscribe()
                .AddTo(disposable);
            cache.Connect()
                .Subscribe(observer)
                .AddTo(disposable);
            return disposable;
        });
    }

    private sealed class CacheItemScope<TItem, TId> : DisposableReactiveObject
    {
        public CacheItemScope([NotNull] NamedLock syncLock, [NotNull] SourceCache<TItem, TId> cache, TItem item, [NotNull] Func<TItem, IObservable<IChangeSet<TItem, TId>>> childClassSelector)
        {
            Parent = item;
            cache.AddOrUpdate(item);
            // Passing true also runs removals for remaining children when this subscription is
            // disposed.
            childClassSelector(item)
                .Synchronize(syncLock)
                .OnItemRemoved(removed => cache.Remove(removed), true)
                .OnItemAdded(added => cache.AddOrUpdate(added))
                .OnItemUpdated((current, previous) => cache.AddOrUpdate(current))
                .Subscribe()
                .AddTo(Anchors);
            System.Reactive.Disposables.Disposable.Create(delegate
            {
                cache.Remove(item);
            }).AddTo(Anchors);
        }

        public TItem Parent { get; }
    }
}
