/*
 * Flattens a keyed change stream: each source item, plus the items of a child stream built from
 * it, goes into one SourceCache per subscriber, and that cache's changes go to the observer.
 * SubscriptionFactory builds the cache, lock and source pipeline for each subscriber.
 * SubscriptionState turns each source item into an ItemSubscription, which feeds that cache until
 * it is disposed. The source and child streams synchronize on one shared lock, so cache writes are
 * serialized.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class KeyedSubscriptionOperator
{
    /// <summary>
    /// Shared by all subscriptions and incremented once per subscriber, so each lock name gets a
    /// distinct suffix.
    /// </summary>
    private static long lockCounter;

    public IObservable<IChangeSet<TObject, TKey>> CreateKeyedSubscriptions<TObject, TKey>(IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> a, Func<TObject, TKey> b) where TObject : notnull
        where TKey : notnull
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(new SubscriptionFactory<TObject, TKey>
        {
            KeySelector = b,
            Source = source,
            ItemFactory = a
        }.Subscribe2);
    }

    private sealed class ItemSubscription<TObject, TKey>: DisposableReactiveObject where TObject : notnull
    {
        private readonly TObject parent;

        public ItemSubscription(NamedLock namedLock, SourceCache<TObject, TKey> cache, TObject root,
            Func<TObject, IObservable<IChangeSet<TObject, TKey>>> selector)
        {
            parent = root;

            cache.AddOrUpdate(parent);
            // When DisposeMany disposes this subscription after the source drops the item, the
            // parent is removed from the cache.
            Disposable.Create(() => cache.Remove(parent))
                .AddTo(Anchors);

            // Child adds and updates are upserted by key, so a child item with the parent's key
            // overwrites the parent entry.
            selector(parent)
                .Synchronize(namedLock)
                .OnItemRemoved(n => cache.Remove(n))
                .OnItemAdded(val => cache.AddOrUpdate(val))
                .OnItemUpdated((newVal, oldVal) => cache.AddOrUpdate(newVal))
                .Subscribe()
                .AddTo(Anchors);
        }

        public TObject Parent => parent;
    }

    private sealed class SubscriptionFactory<TObject, TKey> where TObject : notnull
    {
        public Func<TObject, TKey> KeySelector;
        public IObservable<IChangeSet<TObject, TKey>> Source;
        public Func<TObject, IObservable<IChangeSet<TObject, TKey>>> ItemFactory;

        /// <summary>
        /// Disposing the returned composite ends the source pipeline, the observer link and the
        /// cache together.
        /// </summary>
        internal IDisposable Subscribe2(IObserver<IChangeSet<TObject, TKey>> observer)
        {
            SubscriptionState<TObject, TKey> state = new();
            state.Owner = this;
            state.SyncLock = new NamedLock(
                $"{StringResources.GetString(21978)}{Interlocked.Increment(ref lockCounter)}");
            CompositeDisposable anchors = new();
            state.Cache = new SourceCache<TObject, TKey>(KeySelector).AddTo(anchors);
            // The source is wired before Connect, so items it emits on subscribing are already
            // cached when Connect sends its first snapshot.
            Source.Synchronize(state.SyncLock)
                .Transform(state.CreateItemSubscription).DisposeMany().Subscribe()
                .AddTo(anchors);
            state.Cache.Connect()
                .Subscribe(observer)
                .AddTo(anchors);
            return anchors;
        }
    }

    private sealed class SubscriptionState<TObject, TKey> where TObject : notnull
    {
        public NamedLock SyncLock;
        public SourceCache<TObject, TKey> Cache;
        public SubscriptionFactory<TObject, TKey> Owner;

        internal ItemSubscription<TObject, TKey> CreateItemSubscription(TObject item)
        {
            return new(SyncLock, Cache, item, Owner.ItemFactory);
        }
    }
}
