/*
 * Flattens a stream of parent change sets into one cache that holds each parent plus every child
 * its selector emits, and exposes that cache as a single change-set stream. Each subscription gets
 * its own lock and cache. A per-parent holder feeds that parent's children into the cache, and it
 * removes the parent once disposed.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyChangeSetsOperator
{
    /// <summary>
    /// Shared by all subscriptions and incremented atomically, so each lock gets a distinct name.
    /// </summary>
    private static long sharedIndex;

    [NotNull]
    public IObservable<IChangeSet<TDbObject, TCacheObject>> MergeManyChangeSets<TDbObject, TCacheObject>(
        [NotNull] IObservable<IChangeSet<TDbObject, TCacheObject>> source,
        [NotNull] Func<TDbObject, IObservable<IChangeSet<TDbObject, TCacheObject>>> selector,
        [NotNull] Func<TDbObject, TCacheObject> parentSelector)
    {
        return Observable.Create<IChangeSet<TDbObject, TCacheObject>>(observer =>
        {
            var lockObj = new NamedLock($"PrefixKeysWithParent[{Interlocked.Increment(ref sharedIndex)}");

            var disposables = new CompositeDisposable();
            var cache = new SourceCache<TDbObject, TCacheObject>(parentSelector).AddTo(disposables);

            // The source and all child streams synchronize on this one lock, so their cache writes
            // never interleave.
            source.Synchronize(lockObj)
                .Transform(parent => new Scaffolding<TDbObject, TCacheObject>(lockObj, cache, parent, selector))
                .DisposeMany()
                .Subscribe()
                .AddTo(disposables);

            cache.Connect()
                .Subscribe(observer)
                .AddTo(disposables);

            return disposables;
        });
    }

    private sealed class Scaffolding<TDbObject, TCacheObject> : DisposableReactiveObject
    {
        public Scaffolding(
            [NotNull] NamedLock lockObj,
            [NotNull] SourceCache<TDbObject, TCacheObject> cache,
            [NotNull] TDbObject parent,
            [NotNull] Func<TDbObject, IObservable<IChangeSet<TDbObject, TCacheObject>>> selector)
        {
            Parent = parent;

            // Child removals delete from the cache, while additions and updates go through
            // AddOrUpdate under the key that parentSelector gives.
            selector(Parent).Synchronize(lockObj).OnItemRemoved(r => cache.Remove(r), true).OnItemAdded(a => cache.AddOrUpdate(a)).OnItemUpdated((c, p) => cache.AddOrUpdate(c)).Subscribe().AddTo(Anchors);
            // DisposeMany disposes this holder when its parent leaves the source or the
            // subscription ends, and disposal then drops the parent from the cache.
            Disposable.Create(() => cache.Remove(parent)).AddTo(Anchors);

            // ensure the Parent is in the Cache
            cache.AddOrUpdate(parent);
        }

        public TDbObject Parent { get; }
    }
}
