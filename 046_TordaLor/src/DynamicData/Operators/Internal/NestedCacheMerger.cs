/*
 * Merges a feed of parent items with the child change sets each parent produces, giving one keyed
 * cache that holds both parents and children. Each subscription builds its own cache and lock. The
 * lock serializes writes from the parent feed and from every child feed. Each parent gets an
 * ItemSubscription that adds the parent and mirrors its child feed into the cache. DisposeMany
 * disposes that subscription when the parent is removed or replaced.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class NestedCacheMerger {
    /// <summary>
    /// Shared by every merge, and incremented atomically so each subscription's lock name is
    /// unique.
    /// </summary>
    private static long IdGenerator;

    public IObservable<IChangeSet<TObject, TKey>> MergeNestedCaches<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> sourceFeed, 
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childFactory,
        Func<TObject, TKey> keySelector)
        where TKey : notnull
        where TObject : notnull {
        return    Observable.Create<IChangeSet<TObject, TKey>>(observer =>{
                       var disposable = new CompositeDisposable();
                       var cache = new SourceCache<TObject, TKey>(keySelector).AddTo(disposable);
                       var updateLock =new NamedLock("SwitchChild:WriteLock-" + Interlocked.Increment(ref IdGenerator));
       
                       sourceFeed.Synchronize(updateLock)
                           .Transform(e => new ItemSubscription<TObject, TKey>(updateLock, cache, e, childFactory))
                           .DisposeMany()
                           .Subscribe()
                           .AddTo(disposable);

                       cache.Connect().Subscribe(observer).AddTo(disposable);
       
                       return disposable;
                   }   );
    }

    private sealed class ItemSubscription<TObject, TKey> : DisposableReactiveObject
        where TKey : notnull where TObject : notnull {
        private readonly TObject parent;

        public ItemSubscription(NamedLock updateLock, SourceCache<TObject, TKey> cache, TObject parent, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childSelector) {
            this.parent = parent;
            // Children share the cache's key space, so a child with the parent's key overwrites
            // it.
            cache.AddOrUpdate(parent);

            (childSelector(parent)).Synchronize(updateLock).OnItemRemoved(i =>{ cache.Remove(i); }, true)
                .OnItemAdded(i =>{ cache.AddOrUpdate(i); })
                .OnItemUpdated((current, previous) =>{ cache.AddOrUpdate(current); })
                .Subscribe().AddTo(Anchors);

            // Disposal removes the parent's key; this runs through Anchors alongside the child
            // subscription.
            Disposable.Create(() => { cache.Remove(parent); }).AddTo(Anchors);
        }

        public TObject Parent => parent;
    }
}
