/*
 * Merges a keyed change-set stream into one cache that holds each source item plus the items of an
 * inner change set the factory builds for it. Each subscriber gets its own cache, lock and
 * disposables. The source and every inner stream are synchronized on that one lock, so cache edits
 * never interleave. When the source removes an item, its per-item subscription is disposed, which
 * drops the item and stops its inner stream.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal {
    internal sealed class MergeChangeSetsOperator {
        /// <summary>
        /// Static and incremented atomically, so each subscription's lock name differs: the first
        /// is BindMany_1, the next BindMany_2.
        /// </summary>
        private static long subscriptionCounter;

        public IObservable<IChangeSet<TObject, TKey>> MergeChangeSets<TObject, TKey>(IObservable<IChangeSet<TObject, TKey>> source, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> changeSetFactory, Func<TObject, TKey> keySelector) {
            var state = new MergeSubscriptionState<TObject, TKey> {
                KeySelector = keySelector,
                Source = source,
                ChangeSetFactory = changeSetFactory
            };
            // Nothing runs until an observer subscribes, and each observer runs Subscribe2
            // separately.
            return Observable.Create<IChangeSet<TObject, TKey>>(state.Subscribe2);
        }

        private sealed class ItemCacheSubscription<TObject, TKey> : DisposableReactiveObject {
            private readonly TObject parent;

            public ItemCacheSubscription(NamedLock gate, SourceCache<TObject, TKey> cache, TObject item, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> changeSetFactory) {
                parent = item;
                cache.AddOrUpdate(item);
                // Inner adds and updates upsert by key and removals delete, all in the shared
                // cache, so a child whose key matches another item replaces it.
                changeSetFactory(item).Synchronize(gate).OnItemRemoved(x => cache.Remove(x)).OnItemAdded(x => cache.AddOrUpdate(x)).OnItemUpdated((to, @from) => cache.AddOrUpdate(to)).Subscribe().AddTo(Anchors);
                // Disposing this object removes the parent itself from the cache.
                Disposable.Create(() => cache.Remove(item)).AddTo(Anchors);
            }

            public TObject Parent {
                get { return parent; }
            }
        }

        private sealed class MergeSubscriptionState<TObject, TKey> {
            public Func<TObject, TKey> KeySelector;
            public IObservable<IChangeSet<TObject, TKey>> Source;
            public Func<TObject, IObservable<IChangeSet<TObject, TKey>>> ChangeSetFactory;

            public IDisposable Subscribe2(IObserver<IChangeSet<TObject, TKey>> observer) {
                var anchors = default(CompositeDisposable);
                var factory = new ItemFactory<TObject, TKey>();
                anchors = new CompositeDisposable();
                factory.Cache = new SourceCache<TObject, TKey>(KeySelector).AddTo(anchors);
                factory.Lock = new NamedLock($"BindMany_{Interlocked.Increment(ref subscriptionCounter)}");
                factory.State = this;
                // Transform builds one subscription per added item, and DisposeMany disposes it
                // when the source removes or replaces that item.
                Source.Synchronize(factory.Lock).Transform(factory.CreateSubscription).DisposeMany().Subscribe().AddTo(anchors);
                // Connect first sends the cache's current contents, so items the source
                // subscription above has already added still reach the observer.
                factory.Cache.Connect().Subscribe(observer).AddTo(anchors);
                return anchors;
            }
        }

        private sealed class ItemFactory<TObject, TKey> {
            public NamedLock Lock;
            public SourceCache<TObject, TKey> Cache;
            public MergeSubscriptionState<TObject, TKey> State;

            public ItemCacheSubscription<TObject, TKey> CreateSubscription(TObject item) {
                return new ItemCacheSubscription<TObject, TKey>(Lock, Cache, item, State.ChangeSetFactory);
            }
        }
    }
}
