/*
 * Flattens a keyed source and one level of each item's children into a single cache that the
 * subscriber observes. Each source item is wrapped in an inner subscription that adds the item and
 * mirrors its child change sets into the shared cache. When a source item is removed, DisposeMany
 * disposes its wrapper, which takes the item and its children back out.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal
{
    internal sealed class KeyedSynchronizedMergeOperator
    {
        /// <summary>
        /// Shared by all subscriptions and incremented atomically, so each subscription gets a
        /// distinct lock name; the third subscription gets the suffix 3.
        /// </summary>
        private static long counter = 0;

        public IObservable<IChangeSet<TModel, TKey>> CreateKeyedMerge<TModel, TKey>(
            IObservable<IChangeSet<TModel, TKey>> source,
            Func<TModel, IObservable<IChangeSet<TModel, TKey>>> childrenSelector,
            Func<TModel, TKey> keyComparer)
        {
            return Observable.Create<IChangeSet<TModel, TKey>>(
                observer =>
                {
                    var disposable = new CompositeDisposable();
                    var dbName = $"SpawnDynamicDataTreeOperator-{Interlocked.Increment(ref counter)}";
                    var rootLock = new NamedLock(dbName);
                    // The keyComparer argument acts as the cache's key selector, so a child whose
                    // key matches another item overwrites that entry.
                    var root = new SourceCache<TModel, TKey>(keyComparer).AddTo(disposable);

                    // The source and every child stream synchronize on this one lock, so their
                    // writes to the cache never interleave.
                    source
                        .Synchronize(rootLock)
                        .Transform(x => new KeyedInnerSubscription<TModel, TKey>(rootLock, root, x, childrenSelector))
                        .DisposeMany()
                        .Subscribe()
                        .AddTo(disposable);

                    // Connecting after the source is subscribed loses nothing, because the cache
                    // sends its current contents to a new subscriber.
                    root
                        .Connect()
                        .Subscribe(observer)
                        .AddTo(disposable);

                    return disposable;
                });
        }
        
        private sealed class KeyedInnerSubscription<T, TKey> : DisposableReactiveObject
        {
            private readonly T currentItem;

            public KeyedInnerSubscription(
                NamedLock rootLock,
                SourceCache<T, TKey> root,
                T node,
                Func<T, IObservable<IChangeSet<T, TKey>>> childrenSelector)
            {
                currentItem = node;

                root.AddOrUpdate(currentItem);
                
                // Children are copied into the cache but get no wrapper of their own, so
                // grandchildren are never merged.
                childrenSelector(currentItem)
                    .Synchronize(rootLock)
                    .OnItemRemoved(removed => root.Remove(removed), true)
                    .OnItemAdded(added => root.AddOrUpdate(added))
                    .OnItemUpdated((latest, prev) => root.AddOrUpdate(latest))
                    .Subscribe()
                    .AddTo(Anchors);

                // Disposing the wrapper removes the parent from the cache as well as its children.
                Disposable.Create(() => root.Remove(currentItem))
                    .AddTo(Anchors);
            }

            public T Parent => currentItem;
        }
    }
}
