/*
 * Flattens a stream of parent items, plus the child change sets each parent yields, into one keyed
 * cache. Every subscription gets its own named lock, and source changes and all child streams are
 * synchronized on it, so their cache writes do not interleave. Each source item becomes an
 * ItemSubscription, which mirrors that parent's children into the cache and puts the parent there
 * too. DisposeMany disposes a subscription when its item leaves, which removes that parent from
 * the cache. Subscribers see the cache's own change stream.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyOperator
{
    private static long operatorIndex;
    
    public IObservable<IChangeSet<TObject, TKey>> MergeManyChangeSets<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childSelector,
        Func<TObject, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(
            observer =>
            {
                var disposables = new CompositeDisposable();
                // The counter gives each subscription a unique lock name, e.g. the first is
                // "MergeManyChangeSets#1".
                var namedLock = new NamedLock($"MergeManyChangeSets#{Interlocked.Increment(ref operatorIndex)}");
                var cache = new SourceCache<TObject, TKey>(keySelector).AddTo(disposables);
                source
                   .Synchronize(namedLock)
                   .Transform(CreateItemSubscription)
                   .DisposeMany()
                   .Subscribe()
                   .AddTo(disposables);
                // Connect starts with the cache's current contents, so anything written by the
                // pipeline above is not lost.
                cache.Connect().Subscribe(observer).AddTo(disposables);

                ItemSubscription<TObject, TKey> CreateItemSubscription(TObject item)
                {
                    return new ItemSubscription<TObject, TKey>(namedLock, cache, item, childSelector);
                }

                return disposables;
            });
    }
    
    private sealed class ItemSubscription<TObject, TKey> : DisposableReactiveObject
    {
        public ItemSubscription(
            NamedLock parentLock,
            SourceCache<TObject, TKey> cache,
            TObject parent,
            Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childSelector)
        {
            Parent = parent;
            // Locking on the parent's lock serializes child writes with parent writes. Updates
            // re-add the new value by key; the old value is ignored.
            childSelector(parent)
                .Synchronize(parentLock)
                .OnItemRemoved(child => cache.Remove(child))
                .OnItemAdded(child => cache.AddOrUpdate(child))
                .OnItemUpdated((after, before) => cache.AddOrUpdate(after))
                .Subscribe()
                .AddTo(Anchors);

            // Added after the child subscription, so a child with the parent's key is overwritten
            // by the parent.
            cache.AddOrUpdate(parent);
            Disposable.Create(() => cache.Remove(parent)).AddTo(Anchors);
        }

        public TObject Parent { get; }
    }
}
