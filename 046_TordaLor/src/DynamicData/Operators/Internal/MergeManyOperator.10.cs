/*
 * Flattens a keyed change-set stream by writing every source item, plus every item from the
 * change-set stream that ItemSelector returns for it, into one shared SourceCache keyed by
 * KeySelector. Apply gives Rx a MergeSubscription whose Subscribe2 runs once per subscriber and
 * builds a fresh lock, cache and SubscriptionContext for it. Each source item becomes an ItemScope
 * under that lock, and DisposeMany disposes scopes whose items leave the source. Subscribers see
 * the cache's Connect stream.
 */
using System;
using System.Reactive.Disposables;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyOperator
{
    /// <summary>
    /// Shared by all subscriptions; the Interlocked increment gives each lock a distinct name, e.g.
    /// the first subscription's lock ends in -1 and the second's in -2.
    /// </summary>
    private static long lockIdx;
    
    public IObservable<IChangeSet<TObject, TKey>> Apply<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> itemSelector, Func<TObject, TKey> keySelector) =>
        System.Reactive.Linq.Observable.Create<IChangeSet<TObject, TKey>>(
            new MergeSubscription<TObject, TKey>
            {
                KeySelector = keySelector,
                Source = source,
                ItemSelector = itemSelector
            }.Subscribe2);

    private sealed class
        ItemScope<TObject, TKey> : DisposableReactiveObject
    {
        private readonly TObject parent;

        public ItemScope(
            NamedLock gate,
            SourceCache<TObject, TKey> cache,
            TObject item, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> itemSelector)
        {
            var actions = new CacheActions();

            actions.Cache = cache;

            actions.Item = item;
            
            parent = actions.Item;

            actions.Cache.AddOrUpdate(actions.Item);

            // Synchronizing on the same gate as the source serializes inner writes with outer
            // writes to the shared cache.
            itemSelector(actions.Item)
                .Synchronize(gate).OnItemRemoved(actions.RemoveItem, true)
                .OnItemAdded(actions.AddOrUpdateItem)
                .OnItemUpdated(actions.ReplaceItem).Subscribe().AddTo(Anchors);

            // Removes the parent item from the cache when Anchors is disposed.
            Disposable.Create(actions.RemoveCurrent).AddTo(Anchors);
        }

        public TObject Parent => parent;

        private sealed class CacheActions
        {
            public SourceCache<TObject, TKey> Cache;

            public TObject Item;

            internal void RemoveItem(TObject item) => Cache.Remove(item);

            internal void AddOrUpdateItem(TObject item) => Cache.AddOrUpdate(item);

            /// <summary>
            /// The previous value is ignored; the cache's key match replaces it.
            /// </summary>
            internal void ReplaceItem(TObject item, TObject original) => Cache.AddOrUpdate(item);

            internal void RemoveCurrent() => Cache.Remove(Item);
        }
    }

    private sealed class MergeSubscription<TObject, TKey>
    {
        public Func<TObject, TKey> KeySelector;

        public IObservable<IChangeSet<TObject, TKey>> Source;

        public Func<TObject, IObservable<IChangeSet<TObject, TKey>>> ItemSelector;

        internal IDisposable Subscribe2(
            IObserver<IChangeSet<TObject, TKey>> observer)
        {
            var anchors = new CompositeDisposable();
            var context = new SubscriptionContext<TObject, TKey>();

            // One lock per subscriber, so separate subscriptions never block each other.
            context.Lock = new NamedLock($"PoeReactive.Lookup-{System.Threading.Interlocked.Increment(ref lockIdx)}");

            context.Owner = this;

            context.Cache = new SourceCache<TObject, TKey>(KeySelector).AddTo(anchors);

            Source.Synchronize(context.Lock)
                .Transform(context.CreateScope).DisposeMany()
                .Subscribe().AddTo(anchors);

            // Subscribed after the source pipeline, so items the source delivers during
            // subscription are already in the cache.
            anchors.Add(context.Cache.Connect().Subscribe(observer));

            return anchors;
        }
    }

    private sealed class SubscriptionContext<TObject, TKey>
    {
        public NamedLock Lock;

        public SourceCache<TObject, TKey> Cache;

        public MergeSubscription<TObject, TKey> Owner;

        /// <summary>
        /// Transform calls this once for each item the source adds.
        /// </summary>
        internal ItemScope<TObject, TKey> CreateScope(TObject item) => new(
            Lock, Cache, item, Owner.ItemSelector);
    }
}
