/*
 * Merges a keyed change stream and each item's child change streams into one SourceCache, and
 * forwards that cache's changes to the subscriber. Each source item gets an ItemLifetime that adds
 * the item to the shared cache and copies its children's adds, updates and removals into it. A
 * lock made per subscription wraps the outer stream and every child stream.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class DynamicTransformOperator
{
    /// <summary>
    /// Shared by all subscriptions and bumped atomically, so each lock gets a unique name.
    /// </summary>
    private static long EntryId;

    public IObservable<IChangeSet<TSourceObject, TSourceKey>> ApplyDynamicOperator<TSourceObject, TSourceKey>(
        IObservable<IChangeSet<TSourceObject, TSourceKey>> source,
        Func<TSourceObject, IObservable<IChangeSet<TSourceObject, TSourceKey>>> childCollectionSelector,
        Func<TSourceObject, TSourceKey> keySelector)
    {
        return Observable.Create<IChangeSet<TSourceObject, TSourceKey>>(
            observer =>
            {
                var anchors = new CompositeDisposable();
                var innerCacheLock = new NamedLock($"NestedDynamicCache_SourceObjectCache_#{Interlocked.Increment(ref EntryId)}");
                var innerCache = new SourceCache<TSourceObject, TSourceKey>(keySelector).AddTo(anchors);
                var innerCacheSubscription = innerCache.Connect()
                    .Subscribe(observer)
                    .AddTo(anchors);

                // DisposeMany disposes an ItemLifetime when its item is removed or replaced, or on
                // teardown, which takes that parent out of the cache.
                var outerCacheSubscription = source
                    .Synchronize(innerCacheLock)
                    .Transform(sourceObject => new ItemLifetime<TSourceObject, TSourceKey>(innerCacheLock, innerCache, sourceObject, childCollectionSelector))
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(anchors);

                return anchors;
            });
    }

    private sealed class ItemLifetime<TSourceObject, TSourceKey> : DisposableReactiveObject
    {
        public ItemLifetime(NamedLock lockObject, SourceCache<TSourceObject, TSourceKey> backingCache, TSourceObject parent, Func<TSourceObject, IObservable<IChangeSet<TSourceObject, TSourceKey>>> childCollectionSelector)
        {
            Parent = parent;
            // Registered first, so the parent is removed from the cache whenever Anchors is
            // disposed.
            Disposable.Create(() => backingCache.Remove(parent))
                .AddTo(Anchors);

            backingCache.AddOrUpdate(parent);
            // Children are keyed by the same keySelector, so a child whose key matches another
            // entry replaces it in the cache.
            childCollectionSelector(parent)
                .Synchronize(lockObject)
                .OnItemRemoved(childNode => backingCache.Remove(childNode), true)
                .OnItemAdded(childNode => backingCache.AddOrUpdate(childNode))
                .OnItemUpdated((newItem, oldItem) => backingCache.AddOrUpdate(newItem))
                .Subscribe()
                .AddTo(Anchors);
        }

        public TSourceObject Parent { get; }
    }
}
