// ReSharper disable once CheckNamespace

using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

/// <summary>
/// Flattens a keyed stream of parents, and each parent's own keyed child stream, into one cache
/// that subscribers see as a single change set. Each incoming parent gets a ChildCacheItem, which
/// puts the parent into a shared SourceCache and mirrors the adds, updates and removes of its child
/// stream into that cache. Disposing the item removes the parent. Within one subscription, the
/// source and every child stream synchronize on one lock, so edits to the cache do not interleave.
/// </summary>
internal sealed class KeyedSourceMerger
{
    /// <summary>
    /// Counter that gives each subscription's lock a distinct name; Interlocked keeps the numbers
    /// unique across threads.
    /// </summary>
    private static long seq;

    public IObservable<IChangeSet<TParent, TKey>> MergeChildChangeSets<TParent, TKey>(IObservable<IChangeSet<TParent, TKey>> source,
        Func<TParent, IObservable<IChangeSet<TParent, TKey>>> refObject, Func<TParent, TKey> tKeySelector)
    {
        return Observable.Create<IChangeSet<TParent, TKey>>(
            output =>
            {
                var anchors = new CompositeDisposable();

                var sync = new NamedLock("SyncPoint #" + Interlocked.Increment(ref seq));

                var aggregateCache = new SourceCache<TParent, TKey>(tKeySelector)
                    .AddTo(anchors);

                // DisposeMany disposes an item when its parent leaves the source or the
                // subscription ends, which takes that parent out of the aggregate cache.
                source
                    .Synchronize(sync)
                    .Transform(x => new ChildCacheItem<TParent, TKey>(sync, aggregateCache, x, refObject), forceTransform: (IObservable<Func<TParent, bool>>)null)
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(anchors);

                aggregateCache
                    .Connect()
                    .Subscribe(output)
                    .AddTo(anchors);

                // Disposing this tears down the source pipeline, the output subscription and the
                // cache.
                return anchors;
            }
        );
    }

    private sealed class ChildCacheItem<TParent, TKey> : DisposableReactiveObject
    {
        public ChildCacheItem(
            NamedLock sync,
            SourceCache<TParent, TKey> aggregateCache,
            TParent parent,
            Func<TParent, IObservable<IChangeSet<TParent, TKey>>> refObject)
        {
            Parent = parent;

            void OnItemAdded(TParent newValue) => aggregateCache.AddOrUpdate(newValue);
            void OnItemUpdated(TParent value, TParent oldValue) => aggregateCache.AddOrUpdate(value);
            void OnItemRemoved(TParent value) => aggregateCache.Remove(value);

            void Remove() => aggregateCache.Remove(parent);
            Disposable.Create(Remove).AddTo(Anchors);

            // Adds the parent before its children, so it is present even if the child stream emits
            // nothing. Children use the same key selector, so a child with a parent's key
            // overwrites that entry.
            aggregateCache.AddOrUpdate(parent);

            refObject(parent)
                .Synchronize(sync)
                .OnItemRemoved(OnItemRemoved, true)
                .OnItemAdded(OnItemAdded)
                .OnItemUpdated(OnItemUpdated)
                .Subscribe()
                .AddTo(Anchors);
        }

        public TParent Parent { get; }
    }
}
