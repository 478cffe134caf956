/*
 * Flattens a cache of parent items and each parent's own child change stream into one cache that
 * the subscriber observes. Each subscription gets its own named lock, a shared SourceCache and a
 * CompositeDisposable that owns both subscriptions and the cache. Each parent becomes a
 * ChildCacheItem, which adds the parent and mirrors its children into that cache. DisposeMany
 * disposes an item when its parent leaves the source, which ends its child subscription and
 * removes the parent key.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq; 
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ChildCacheMerger
{
    /// <summary>
    /// Shared by all subscriptions. Interlocked.Increment gives each lock a distinct name, such as
    /// "source-locker.1" for the first subscription.
    /// </summary>
    private static long sequenceIndex;

    public IObservable<IChangeSet<TObject, TKey>> MergeMany<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> selector,
        Func<TObject, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(
            (observer) =>
            {
                var seenListLock = new NamedLock("source-locker." + Interlocked.Increment(ref sequenceIndex));
                var resultCompositeDisposable = new CompositeDisposable();
                var cacheSourceSlave = new SourceCache<TObject, TKey>(keySelector).AddTo(resultCompositeDisposable);
                source
                    .Synchronize(seenListLock)
                    .Transform(slave => new ChildCacheItem<TObject, TKey>(seenListLock, cacheSourceSlave, slave, selector))
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(resultCompositeDisposable);
                cacheSourceSlave.Connect().Subscribe(observer).AddTo(resultCompositeDisposable);
                return resultCompositeDisposable;
            });
    }

    private sealed class ChildCacheItem<TObject, TKey> : DisposableReactiveObject
    {
        private readonly TObject parent;

        public ChildCacheItem(NamedLock locker, SourceCache<TObject, TKey> target, TObject parent, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> connector)
        {
            this.parent = parent;
            target.AddOrUpdate(parent);

            // The same lock serializes this child stream with the source stream, so writes to the
            // target from different streams do not interleave.
            var wrapperDisposable = connector.Invoke(parent)
                .Synchronize(locker)
                .OnItemRemoved(item => target.Remove(item))
                .OnItemAdded(item => target.AddOrUpdate(item))
                .OnItemUpdated((current, prev) => target.AddOrUpdate(current))
                .Subscribe();
            wrapperDisposable.AddTo(Anchors);
            // Runs on disposal and removes only the parent's key from the target.
            Disposable.Create(() => target.Remove(parent)).AddTo(Anchors);
        }

        public TObject Parent => parent;
    }
}
