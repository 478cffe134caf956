/*
 * Flattens a keyed change stream, together with each item's child change stream, into one keyed
 * cache that subscribers observe. On each subscription, NestedSubscriber builds an ItemContext
 * that holds a lock and a cache for that subscription alone. Every source item becomes an
 * ItemTracker, which writes the item into the cache and mirrors its children's adds, updates and
 * removals there. The source and child streams are synchronized on the same lock, so their cache
 * writes don't interleave. Removing a source item disposes its tracker, which drops the child
 * subscription and removes the item itself.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;
namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class NestedCacheOperator
{
    /// <summary>
    /// Shared by all subscriptions: Interlocked.Increment gives each one a distinct lock-name
    /// suffix, so the first gets 1 and the next gets 2.
    /// </summary>
    private static long lockCounter;

    public IObservable<IChangeSet<TObject, TKey>> FlattenNestedChanges<TObject, TKey>(IObservable<IChangeSet<TObject, TKey>> source, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childSelector, Func<TObject, TKey> keySelector)
    {
        // The source and selectors are captured once here, so every subscription reuses them but
        // builds its own lock and cache.
        return Observable.Create<IChangeSet<TObject, TKey>>(new NestedSubscriber<TObject, TKey>
        {
            keySelector = keySelector,
            source = source,
            childSelector = childSelector
        }.SubscribeToSource);
    }

    /// <summary>
    /// Keeps one source item and its children in the flat cache for as long as the tracker lives.
    /// </summary>
    private sealed class ItemTracker<TObject, TKey> : DisposableReactiveObject
    {
        private readonly TObject parent;

        public ItemTracker(NamedLock itemLock, SourceCache<TObject, TKey> cache, TObject item, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childSelector)
        {
            var scope = new ItemScope
            {
                cache = cache,
                item = item
            };
            parent = scope.item;

            scope.cache.AddOrUpdate(scope.item);

            // Only one level is flattened: children added to the cache get no tracker, so their
            // own child streams are never read.
            System.ObservableExtensions.Subscribe(
                    TordaLor.Scaffolding.ObservableExtensions.Synchronize(childSelector(scope.item), itemLock)
                        .OnItemRemoved(new Action<TObject>(scope.RemoveFromCache), true)
                        .OnItemAdded(new Action<TObject>(scope.AddOrUpdateInCache))
                        .OnItemUpdated(new Action<TObject, TObject>(scope.ReplaceInCache)))
                .AddTo(Anchors);

            // On disposal, removes the parent item from the cache by its key.
            Disposable.Create(scope.RemoveOwnItem).AddTo(Anchors);
        }

        public TObject Parent => parent;

        private sealed class ItemScope
        {
            public SourceCache<TObject, TKey> cache;

            public TObject item;

            internal void RemoveFromCache(TObject removed)
            {
                cache.Remove(removed);
            }

            internal void AddOrUpdateInCache(TObject added)
            {
                cache.AddOrUpdate(added);
            }

            /// <summary>
            /// The previous value goes unused because AddOrUpdate replaces the entry by key.
            /// </summary>
            internal void ReplaceInCache(TObject current, TObject previous)
            {
                cache.AddOrUpdate(current);
            }

            internal void RemoveOwnItem()
            {
                cache.Remove(item);
            }
        }
    }

    private sealed class NestedSubscriber<TObject, TKey>
    {
        public Func<TObject, TKey> keySelector;

        public IObservable<IChangeSet<TObject, TKey>> source;

        public Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childSelector;

        internal IDisposable SubscribeToSource(IObserver<IChangeSet<TObject, TKey>> observer)
        {
            var context = new ItemContext<TObject, TKey>();
            context.owner = this;
            context.itemLock = new NamedLock($"{OperatorConstants.choreeljfs(53665)}{Interlocked.Increment(ref lockCounter)}");

            var anchors = new CompositeDisposable();
            context.itemCache = new SourceCache<TObject, TKey>(keySelector).AddTo(anchors);

            System.ObservableExtensions.Subscribe(
                    TordaLor.Scaffolding.ObservableExtensions.Synchronize(source, context.itemLock)
                        .Transform(new Func<TObject, ItemTracker<TObject, TKey>>(context.CreateTracker))
                        .DisposeMany())
                .AddTo(anchors);

            // Subscribers receive only the flat cache's change sets and never see the source
            // stream directly.
            context.itemCache.Connect().Subscribe(observer).AddTo(anchors);
            return anchors;
        }
    }

    private sealed class ItemContext<TObject, TKey>
    {
        public NamedLock itemLock;

        public SourceCache<TObject, TKey> itemCache;

        public NestedSubscriber<TObject, TKey> owner;

        /// <summary>
        /// Transform calls this for each added or updated source item, and every tracker shares
        /// this subscription's lock and cache.
        /// </summary>
        internal ItemTracker<TObject, TKey> CreateTracker(TObject item)
        {
            return new ItemTracker<TObject, TKey>(itemLock, itemCache, item, owner.childSelector);
        }
    }
}
