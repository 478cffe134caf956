/*
 * Flattens a keyed change stream of parents into one keyed stream that holds each parent and the
 * items produced for it. Each source parent is wrapped in an ItemCacheSubscription, which adds the
 * parent to a shared SourceCache and mirrors its child stream's adds, updates and removals into
 * that cache. Observers receive the cache's Connect stream. Source and child notifications pass
 * through one NamedLock, so cache writes do not overlap.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal
{
    internal sealed class MergeManyOperator
    {
        /// <summary>
        /// Static counter, so every subscription's lock gets its own name.
        /// </summary>
        private static long lockId;

        public IObservable<IChangeSet<TObject, TKey>> MergeMany<TObject, TKey>(IObservable<IChangeSet<TObject, TKey>> source, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> itemFactory, Func<TObject, TKey> keySelector)
        {
            return Observable.Create<IChangeSet<TObject, TKey>>(s => SubscribeToSource(source, itemFactory, keySelector, s));
        }
        
        private sealed class ItemCacheSubscription<TObject, TKey> : DisposableReactiveObject
        {
            public ItemCacheSubscription(NamedLock sharedLock, SourceCache<TObject, TKey> childrenCachePool, TObject parent, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> getElement)
            {
                var childrenCachePool1 = childrenCachePool;
                var sender1 = parent;
                Parent = sender1;
                // The parent enters the pool before any of its children.
                childrenCachePool1.AddOrUpdate(sender1);
                getElement.Invoke(sender1)
                    .Synchronize(sharedLock)
                    .OnItemRemoved(itemToRemove => childrenCachePool1.Remove(itemToRemove))
                    .OnItemAdded(itemToAdd => childrenCachePool1.AddOrUpdate(itemToAdd))
                    .OnItemUpdated((itemOther, item) => childrenCachePool1.AddOrUpdate(itemOther))
                    .Subscribe()
                    .AddTo(Anchors);

                // Disposing the wrapper removes its parent from the pool.
                Disposable.Create(() => childrenCachePool1.Remove(sender1)).AddTo(Anchors);
            }
            
            public TObject Parent { get; }
        }

        private IDisposable SubscribeToSource<TObject, TKey>(IObservable<IChangeSet<TObject, TKey>> source, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> itemFactory, Func<TObject, TKey> keySelector, IObserver<IChangeSet<TObject, TKey>> observer)
        {
            var disposables = new CompositeDisposable();

            // The atomic increment gives concurrent subscriptions distinct names, such as
            // "MergeMany.1" and then "MergeMany.2".
            var lockObject = new NamedLock($"{nameof(MergeMany)}.{Interlocked.Increment(ref lockId)}");
            var childrenCachePool = new SourceCache<TObject, TKey>(keySelector).AddTo(disposables);
            
            source
                .Synchronize(lockObject)
                .Transform(v => new ItemCacheSubscription<TObject, TKey>(lockObject, childrenCachePool, v, itemFactory))
                .DisposeMany()
                .Subscribe()
                .AddTo(disposables);

            childrenCachePool
                .Connect()
                .Subscribe(observer)
                .AddTo(disposables);

            // Disposing the result tears down the source subscription, the pool and the output
            // subscription together.
            return disposables;
        }
    }
}
