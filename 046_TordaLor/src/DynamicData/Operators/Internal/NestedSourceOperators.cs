/*
 * Merges a stream of parent items and, for each parent, a stream of its children into one keyed
 * cache, and sends that cache's change sets to the subscriber. Each subscription builds its own
 * cache and lock. Each parent is wrapped in an Item that adds the parent, mirrors its child stream
 * into the same cache, and removes the parent when disposed. The source and all child streams are
 * synchronized on that one lock, so their cache writes do not interleave.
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
    internal sealed class NestedSourceOperators
    {
        /// <summary>
        /// Shared by all instances and incremented atomically, so every subscription's lock gets a
        /// distinct name.
        /// </summary>
        private static long ObjectCounter = 0;

        public IObservable<IChangeSet<TDestination, TKey>> ToNestedSourceCaches<TDestination, TKey>(
            IObservable<IChangeSet<TDestination, TKey>> source,
            Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> selector,
            Func<TDestination, TKey> keySelector)
        {
            return Observable.Create<IChangeSet<TDestination, TKey>>((observer) =>
            {
                var disposableBag = new CompositeDisposable();

                var sourceMap = new SourceCache<TDestination, TKey>(keySelector).AddTo(disposableBag);
                var keyMap = new NamedLock($"Merge Items To Many Lock #{Interlocked.Increment(ref ObjectCounter)}");
                // Parents and children share keySelector, so a child whose key equals a parent's
                // replaces that entry. DisposeMany disposes an Item, and so removes its parent,
                // when the parent leaves the source.
                source
                    .Synchronize(keyMap)
                    .Transform(x => new Item<TDestination, TKey>(keyMap, sourceMap, x, selector))
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(disposableBag);

                // Connected after the source subscription, so the subscriber's first change set
                // already holds what was added synchronously during it.
                sourceMap.Connect()
                    .Subscribe(observer)
                    .AddTo(disposableBag);

                return disposableBag;
            });
        }

        private sealed class Item<TDestination, TKey> : DisposableReactiveObject
        {
            public Item(NamedLock sync, SourceCache<TDestination, TKey> sourceMap, TDestination parent, Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> selector)
            {
                Parent = parent;

                sourceMap.AddOrUpdate(parent);

                selector(parent)
                    .Synchronize(sync)
                    .OnItemRemoved(sourceMap.Remove)
                    .OnItemAdded(sourceMap.AddOrUpdate)
                    .OnItemUpdated((netNew, _) => sourceMap.AddOrUpdate(netNew))
                    .Subscribe()
                    .AddTo(Anchors);

                Disposable.Create(() => sourceMap.Remove(parent))
                    .AddTo(Anchors);
            }

            public TDestination Parent { get; }
        }
    }
}
