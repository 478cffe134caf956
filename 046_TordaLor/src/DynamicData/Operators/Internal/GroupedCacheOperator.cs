/*
 * Flattens a hierarchy by merging every item from a source change set, and every item emitted by
 * the child change set it yields, into one keyed cache whose changes go to the subscriber. Each
 * subscription builds its own cache and lock. Source items are wrapped in lifetime objects that
 * add the item, follow its child stream and remove entries when disposed. The source and child
 * streams are synchronized on the same lock, so their cache writes never interleave.
 */
namespace TordaLor.DynamicData.Operators.Internal {
    using System;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Threading;
    using global::DynamicData;
    using TordaLor.Scaffolding;
    using TordaLor.Services;
    using System.Collections.Generic;
    internal sealed class GroupedCacheOperator
    {
        /// <summary>
        /// Shared by all subscriptions and incremented atomically, so each subscription's lock name
        /// gets a distinct suffix: the first gets 1, the next 2.
        /// </summary>
        private static long lockCounter = 0;
        /// <summary>
        /// Nothing runs until subscribed, and each subscription gets its own state through
        /// Subscribe2. Parent and child items share the single key space given by keySelector, so a
        /// child whose key equals another item's key replaces that entry.
        /// </summary>
        public System.IObservable<IChangeSet<TObject, TKey>> MergeManyChangeSets<TObject, TKey>(System.IObservable<IChangeSet<TObject, TKey>> source, Func<TObject, System.IObservable<IChangeSet<TObject, TKey>>> childChangesFactory, Func<TObject, TKey> keySelector)
        {
            return Observable.Create<IChangeSet<TObject, TKey>>(new SubscriptionState<TObject, TKey>
            {
                keySelector = keySelector,
                source = source,
                changeSetFactory = childChangesFactory
            }.Subscribe2);
        }

        /// <summary>
        /// Ties one source item and its child stream to the merged cache for as long as this object
        /// stays undisposed.
        /// </summary>
        private sealed class ChildItemLifetime<TObject, TKey> : DisposableReactiveObject
        {
            private readonly TObject parent;

            /// <summary>
            /// Adds the item before subscribing to its children, so the parent is in the cache
            /// before any child.
            /// </summary>
            public ChildItemLifetime(TordaLor.Services.NamedLock namedLock, SourceCache<TObject, TKey> cache, TObject item, Func<TObject, System.IObservable<IChangeSet<TObject, TKey>>> childChangesFactory)
            {
                ChildItemLifetime<TObject, TKey>.ItemCacheHandlers handlers = new ChildItemLifetime<TObject, TKey>.ItemCacheHandlers();
                handlers.cache = cache;
                handlers.item = item;
                parent = handlers.item;

                handlers.cache.AddOrUpdate(handlers.item);
                // Passing true makes OnItemRemoved also remove the children still present when
                // this subscription is disposed, so they leave the cache along with their parent.
                childChangesFactory(handlers.item)
                    .Synchronize(namedLock)
                    .OnItemRemoved(handlers.RemoveItem, true)
                    .OnItemAdded(handlers.AddOrUpdateItem)
                    .OnItemUpdated(handlers.ReplaceItem)
                    .Subscribe()
                    .AddTo(Anchors);

                // On disposal, the parent itself is taken out of the cache by its key.
                Disposable.Create(handlers.RemoveOwnItem).AddTo(Anchors);
            }

            public TObject Parent
            {
                get
                {
                    return parent;
                }
            }

            private sealed class ItemCacheHandlers
            {
                public SourceCache<TObject, TKey> cache;
                public TObject item;
                public ItemCacheHandlers() { }

                internal void RemoveItem(TObject removed)
                {
                    cache.Remove(removed);
                }

                internal void AddOrUpdateItem(TObject added)
                {
                    cache.AddOrUpdate(added);
                }

                /// <summary>
                /// The previous value is not used; AddOrUpdate replaces the entry stored under the
                /// current value's key.
                /// </summary>
                internal void ReplaceItem(TObject current, TObject previous)
                {
                    cache.AddOrUpdate(current);
                }

                internal void RemoveOwnItem()
                {
                    cache.Remove(item);
                }
            }
        }

        private sealed class SubscriptionState<TObject, TKey>
        {
            public Func<TObject, TKey> keySelector;
            public System.IObservable<IChangeSet<TObject, TKey>> source;
            public Func<TObject, System.IObservable<IChangeSet<TObject, TKey>>> changeSetFactory;
            public SubscriptionState() { }

            /// <summary>
            /// Runs once per subscriber. The returned disposable owns the cache, its connection to
            /// the observer and the source subscription.
            /// </summary>
            internal System.IDisposable Subscribe2(System.IObserver<IChangeSet<TObject, TKey>> observer)
            {
                CompositeDisposable anchors = default;
                ChildFactoryState<TObject, TKey> state = new ChildFactoryState<TObject, TKey>();

                anchors = new CompositeDisposable();
                state.subscription = this;
                state.namedLock = new NamedLock($"DynamicDataHierarchyEx.TransformMany.sync.{Interlocked.Increment(ref lockCounter)}");
                state.cache = new SourceCache<TObject, TKey>(keySelector).AddTo(anchors);
                // Connected before the source is subscribed, so the observer receives every item
                // the lifetimes add.
                state.cache.Connect().Subscribe(observer).AddTo(anchors);
                // Transform turns each source item into a lifetime, and DisposeMany disposes a
                // lifetime when its item leaves the source, which removes the parent and its
                // children from the cache.
                source.Synchronize(state.namedLock).Transform(state.CreateChild)
                        .DisposeMany().Subscribe().AddTo(anchors);
                return anchors;
            }
        }

        private sealed class ChildFactoryState<TObject, TKey>
        {
            public NamedLock namedLock;
            public SourceCache<TObject, TKey> cache;
            public SubscriptionState<TObject, TKey> subscription;
            public ChildFactoryState() { }

            /// <summary>
            /// Called by Transform for each source item it processes. The child factory comes from
            /// the subscription state that created this object.
            /// </summary>
            internal ChildItemLifetime<TObject, TKey> CreateChild(TObject item)
            {
                return new ChildItemLifetime<TObject, TKey>(namedLock,
                            cache, item,
                            subscription.changeSetFactory);
            }
        }
    }
}
