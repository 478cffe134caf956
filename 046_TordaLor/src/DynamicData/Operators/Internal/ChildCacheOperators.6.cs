/*
 * Flattens a keyed stream of parents into one cache that holds every parent plus the items each
 * parent's child stream reports, all keyed by the same selector. Each subscription gets its own
 * lock and cache, and a ChildItem is built for each parent. A ChildItem puts its parent into the
 * cache and mirrors its child adds, updates and removals. DisposeMany disposes a ChildItem when
 * its parent leaves the source, which removes the parent's entry. The source and child streams
 * share one lock, so their cache writes do not interleave.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal
{
    internal sealed class ChildCacheOperators
    {
        /// <summary>
        /// Shared by all instances and incremented once per subscription, so each lock name gets a
        /// distinct numeric suffix.
        /// </summary>
        private static long lockIndex;

        /// <summary>
        /// Nothing runs until subscription, and each subscriber gets a separate cache, lock and
        /// source subscription.
        /// </summary>
        public IObservable<IChangeSet<TObject, TKey>> TransformChildren<TObject, TKey>(IObservable<IChangeSet<TObject, TKey>> source, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childSelector, Func<TObject, TKey> keySelector)
        {
            return Observable.Create<IChangeSet<TObject, TKey>>(new ChildCacheOperators.CacheSubscriber<TObject, TKey>()
            {
                KeySelector = keySelector,
                Source = source,
                ChildSelector = childSelector

            }.Subscribe2);
        }

        private sealed class ChildItem<TObject, TKey> : DisposableReactiveObject
        {
            private readonly TObject parent;

            public ChildItem(NamedLock itemLock, SourceCache<TObject, TKey> cache, TObject item, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childSelector)
            {
                ChildCacheOperators.ChildItem<TObject, TKey>.ChildItemCapture capture = new ChildCacheOperators.ChildItem<TObject, TKey>.ChildItemCapture()
                {
                    Cache = cache,
                    Key = item
                };

                parent = capture.Key;

                // The parent is added before its children are subscribed, so it is in the cache
                // even when the child stream emits nothing. Parents and children share one key
                // space, so a child with the same key as another entry replaces it.
                capture.Cache.AddOrUpdate(capture.Key);
                // Locks on the same lock as the source stream, and this subscription has no
                // observer of its own.
                childSelector(capture.Key).Synchronize(itemLock).OnItemRemoved(capture.RemoveItem).OnItemAdded(capture.AddOrUpdateItem).OnItemUpdated(capture.UpdateItem).Subscribe().AddTo(Anchors);
                // Disposing removes the parent's entry from the cache; this disposable removes
                // nothing else.
                Disposable.Create(capture.RemoveKey).AddTo(Anchors);
            }

            public TObject Parent => parent;

            /// <summary>
            /// Holds the cache and the parent item for the callbacks registered in the constructor.
            /// </summary>
            private sealed class ChildItemCapture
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

                /// <summary>
                /// The previous value is ignored because AddOrUpdate replaces whatever entry has
                /// the current item's key.
                /// </summary>
                internal void UpdateItem(TObject current, TObject previous)
                {
                    Cache.AddOrUpdate(current);
                }

                internal void RemoveKey()
                {
                    Cache.Remove(Key);
                }
            }
        }

        private sealed class CacheSubscriber<TObject, TKey>
        {
            public Func<TObject, TKey> KeySelector;
            public IObservable<IChangeSet<TObject, TKey>> Source;
            public Func<TObject, IObservable<IChangeSet<TObject, TKey>>> ChildSelector;

            internal IDisposable Subscribe2(IObserver<IChangeSet<TObject, TKey>> observer)
            {
                ChildCacheOperators.ChildItemFactory<TObject, TKey> factory = new ChildCacheOperators.ChildItemFactory<TObject, TKey>();
                factory.Owner = this;
                // The name is a localized prefix followed by the counter, so the third
                // subscription gets the suffix 3.
                factory.ItemLock = new NamedLock($"{LocalizedStrings.GetString(6551)}{Interlocked.Increment(ref lockIndex)}");

                CompositeDisposable anchors = new CompositeDisposable();
                // The cache is created before the source is subscribed, so CreateChild always has
                // a cache to write into.
                factory.ChildCache = new SourceCache<TObject, TKey>(KeySelector).AddTo(anchors);
                Source
                  .Synchronize(factory.ItemLock)
                  .Transform(factory.CreateChild)
                  .DisposeMany()
                  .Subscribe()
                  .AddTo(anchors);
                // The cache is connected last, so the observer first receives its current contents
                // and then later changes.
                factory.ChildCache.Connect().Subscribe(observer).AddTo(anchors);
                return anchors;
            }
        }

        /// <summary>
        /// Carries per-subscription state to CreateChild, because Transform passes only the item to
        /// its selector.
        /// </summary>
        private sealed class ChildItemFactory<TObject, TKey>
        {
            public NamedLock ItemLock;
            public SourceCache<TObject, TKey> ChildCache;
            public ChildCacheOperators.CacheSubscriber<TObject, TKey> Owner;

            internal ChildCacheOperators.ChildItem<TObject, TKey> CreateChild(TObject item)
            {
                return new ChildCacheOperators.ChildItem<TObject, TKey>(ItemLock, ChildCache, item, Owner.ChildSelector);
            }
        }
    }
}
