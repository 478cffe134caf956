/*
 * Merges a keyed change-set stream and the change sets produced for each of its items into one
 * SourceCache that is handed to each subscriber. Every item from the source is written to the
 * cache, and childSelector's stream for it adds, updates and removes child items there. Parent and
 * child streams synchronize on one lock per subscription, so cache writes never overlap. When a
 * source item leaves, DisposeMany disposes its ChildLifetime, which removes the item's children
 * and then the item itself.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;
using DynamicData;
using DynamicData.Kernel;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal
{
    internal sealed class ChildChangeSetOperator
    {
        /// <summary>
        /// Shared by all instances, so each subscription gets a distinct lock name such as
        /// MergeChildrenInto_1, then MergeChildrenInto_2.
        /// </summary>
        private static long lockCounter;

        public IObservable<IChangeSet<TDestination, TKey>> MergeNestedChangeSets<TDestination, TKey>(
            IObservable<IChangeSet<TDestination, TKey>> source,
            Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> childSelector,
            Func<TDestination, TKey> keySelector)
        {
            return Observable.Create<IChangeSet<TDestination, TKey>>(
                (Func<IObserver<IChangeSet<TDestination, TKey>>, IDisposable>) (observer =>
                {
                    return RunInternal(observer);

                    IDisposable RunInternal(IObserver<IChangeSet<TDestination, TKey>> observer)
                    {
                        var gate = new NamedLock($"MergeChildrenInto_{Interlocked.Increment(ref lockCounter)}");
                        var result = new CompositeDisposable();
                        // Parents and children share one key space, so a child whose key matches
                        // its parent's key overwrites that entry.
                        var cache = new SourceCache<TDestination, TKey>(keySelector).AddTo(result);

                        source
                            .Synchronize(gate)
                            .Transform(x => new ChildLifetime<TDestination, TKey>(gate, cache, x, childSelector))
                            .DisposeMany()
                            .Subscribe()
                            .AddTo(result);

                        // Connect emits the cache's current contents first, so items added while
                        // subscribing the source still reach the observer.
                        cache.Connect().Subscribe(observer).AddTo(result);

                        return result;
                    }
                }));
        }

        private sealed class ChildLifetime<TDestination, TKey> : DisposableReactiveObject
        {
            private readonly TDestination source;

            public ChildLifetime(NamedLock destinationGate, SourceCache<TDestination, TKey> destination, TDestination source, Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> childSelector)
            {
                this.source = source;
                destination.AddOrUpdate(source);

                void RemoveFromCache(TDestination item) => destination.Remove(item);

                void AddOrUpdateCache(TDestination item) => destination.AddOrUpdate(item);

                // Only the new value is needed, because AddOrUpdate replaces by key.
                void UpdateCache(TDestination after, TDestination before) => destination.AddOrUpdate(after);

                childSelector(source)
                    .Synchronize(destinationGate)
                    .OnItemRemoved(RemoveFromCache, invokeOnUnsubscribe: true)
                    .OnItemAdded(AddOrUpdateCache)
                    .OnItemUpdated(UpdateCache)
                    .Subscribe()
                    .AddTo(Anchors);

                // Removes the parent's own entry from the cache when the lifetime is disposed.
                Disposable.Create(() => destination.Remove(source)).AddTo(Anchors);
            }

            public TDestination Parent => source;
        }
    }
}
