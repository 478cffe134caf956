/*
 * Flattens parent items and the child change sets each parent yields into one keyed cache, and
 * streams that cache's changes to the subscriber. Every parent gets a nested entry that adds
 * itself and mirrors its children's additions, updates and removals into the shared cache. Each
 * subscription has its own lock, shared by the parent stream and all child streams.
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
    internal sealed class MergeManyOperator
    {
        public IObservable<IChangeSet<T, TKey>> MergeMany<T, TKey>(IObservable<IChangeSet<T, TKey>> parent, Func<T, IObservable<IChangeSet<T, TKey>>> getChildren, Func<T, TKey> childKeySelector)
        {
            return Observable.Create<IChangeSet<T, TKey>>(
                o =>
                {
                    var cacheDisposable = new CompositeDisposable();
                    // The static counter gives each subscription's lock a distinct name.
                    var sharedLock = new NamedLock($"ChildrenTransform_Lock_{Interlocked.Increment(ref nextId)}");
                    // Parents and children share one key space, so a child whose key equals its
                    // parent's key replaces the parent through AddOrUpdate.
                    var sharedCache = new SourceCache<T, TKey>(childKeySelector).AddTo(cacheDisposable);
                    
                    // When a parent is removed or replaced, DisposeMany disposes its entry, which
                    // takes the parent and its children out of the cache.
                    parent
                        .Synchronize(sharedLock)
                        .Transform(x => new NestedCacheEntry<T, TKey>(sharedLock, sharedCache, x, getChildren))
                        .DisposeMany()
                        .Subscribe()
                        .AddTo(cacheDisposable);

                    sharedCache.Connect()
                        .Subscribe(o)
                        .AddTo(cacheDisposable);
                    
                    // Disposing stops both subscriptions and the shared cache.
                    return cacheDisposable;
                });
        }

        private static long nextId;
        
        private sealed class NestedCacheEntry<T, TKey> : DisposableReactiveObject
        {
            private readonly T parent;

            public NestedCacheEntry(NamedLock sharedLock, SourceCache<T, TKey> sharedCache, T parent, Func<T, IObservable<IChangeSet<T, TKey>>> childrenFactory)
            {
                this.parent = parent;

                sharedCache.AddOrUpdate(parent);

                // Passing true also removes the children still present when this subscription is
                // disposed.
                childrenFactory(parent)
                    .Synchronize(sharedLock)
                    .OnItemRemoved(x => sharedCache.Remove(x), true)
                    .OnItemAdded(x => sharedCache.AddOrUpdate(x))
                    .OnItemUpdated((current, previous) => sharedCache.AddOrUpdate(current))
                    .Subscribe()
                    .AddTo(Anchors);

                // Removes the parent's own key once the entry is disposed.
                Disposable.Create(() => sharedCache.Remove(parent)).AddTo(Anchors);
            }

            public T Parent => parent;
        }
    }
}
