/*
 * Merges a changeset stream of parent items, plus the child changeset stream each parent selects,
 * into one keyed cache whose Connect stream subscribers receive. Each subscription builds its own
 * lock and cache. Every parent becomes an ItemSubscription that writes itself and its children
 * into that cache under the shared lock. When a parent leaves the source, DisposeMany disposes its
 * ItemSubscription, ending its child stream and removing the parent key.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using JetBrains.Annotations;
using DynamicData;
using DynamicData.Kernel;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyOperator
{
    /// <summary>
    /// Shared by all subscriptions; Interlocked.Increment gives each lock a distinct suffix, e.g. 1
    /// for the first subscription and 2 for the next.
    /// </summary>
    private static long lockIndex;

    public IObservable<IChangeSet<TObject, TKey>> MergeMany<TObject, TKey>([NotNull] IObservable<IChangeSet<TObject, TKey>> source, [NotNull] Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childSelector, [CanBeNull] Func<TObject, TKey> keySelector)
    {
        // Observable.Create runs Subscribe2 once per subscriber, so each subscriber gets an
        // independent cache and lock.
        return Observable.Create<IChangeSet<TObject, TKey>>(new MergeSubscriber<TObject, TKey>
        {
            KeySelector = keySelector,
            Source = source,
            ChildSelector = childSelector
        }.Subscribe2);
    }

    private sealed class ItemSubscription<TObject, TKey> : DisposableReactiveObject
    {
        private readonly TObject parent;

        public ItemSubscription(NamedLock itemLock, SourceCache<TObject, TKey> cache, TObject item, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childSelector)
        {
            var forwarder = new CacheForwarder
            {
                Cache = cache,
                Key = item
            };
            parent = forwarder.Key;

            forwarder.Cache.AddOrUpdate(forwarder.Key);

            // Child changes take the same lock as the source pipeline, so cache writes never
            // interleave; the true flag also runs RemoveItem for children still held when this
            // subscription is disposed.
            childSelector(forwarder.Key)
                .Synchronize(itemLock)
                .OnItemRemoved(forwarder.RemoveItem, true)
                .OnItemAdded(forwarder.AddOrUpdateItem)
                .OnItemUpdated(forwarder.UpdateItem)
                .Subscribe()
                .AddTo(Anchors);

            // Removes the parent's own entry once the subscription is disposed.
            Disposable.Create(forwarder.RemoveKey).AddTo(Anchors);
        }

        public TObject Parent => parent;

        private sealed class CacheForwarder
        {
            public SourceCache<TObject, TKey> Cache;
            public TObject Key;

            internal void RemoveItem(TObject item)
            {
                Cache.Remove(item);
            }

            internal void AddOrUpdateItem(TObject item)
            {
                Cache.AddOrUpdate(item);
            }

            internal void UpdateItem(TObject current, TObject previous)
            {
                // The previous value is not needed because AddOrUpdate replaces the entry by key.
                Cache.AddOrUpdate(current);
            }

            internal void RemoveKey()
            {
                Cache.Remove(Key);
            }
        }
    }

    private sealed class MergeSubscriber<TObject, TKey>
    {
        public Func<TObject, TKey> KeySelector;
        public IObservable<IChangeSet<TObject, TKey>> Source;
        public Func<TObject, IObservable<IChangeSet<TObject, TKey>>> ChildSelector;

        internal IDisposable Subscribe2(IObserver<IChangeSet<TObject, TKey>> observer)
        {
            var state = new SubscriptionState<TObject, TKey>();
            state.Owner = this;
            state.ItemLock = new NamedLock($"{ResourceStringDecoder.GetString(13348)}{Interlocked.Increment(ref lockIndex)}");

            var anchors = new CompositeDisposable();
            state.ItemCache = new SourceCache<TObject, TKey>(KeySelector).AddTo(anchors);

            Source
                .Synchronize(state.ItemLock)
                .Transform(state.CreateItem)
                .DisposeMany()
                .Subscribe()
                .AddTo(anchors);

            // Connect first emits what the cache already holds, so parents written while
            // subscribing to the source still reach the observer.
            state.ItemCache.Connect().Subscribe(observer).AddTo(anchors);

            // Disposing this ends the cache, the source pipeline (and through DisposeMany each
            // ItemSubscription) and the observer link.
            return anchors;
        }
    }

    private sealed class SubscriptionState<TObject, TKey>
    {
        public NamedLock ItemLock;
        public SourceCache<TObject, TKey> ItemCache;
        public MergeSubscriber<TObject, TKey> Owner;

        internal ItemSubscription<TObject, TKey> CreateItem(TObject item)
        {
            return new ItemSubscription<TObject, TKey>(ItemLock, ItemCache, item, Owner.ChildSelector);
        }
    }
}
