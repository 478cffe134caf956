/*
 * Flattens a changeset stream into one cache holding each source item plus the items of the child
 * stream it yields, and keeps that cache current as either side changes. Each subscription builds
 * its own lock, output cache and per-item child subscriptions. The outer and child streams both
 * synchronize on that one lock, so their cache writes never interleave, and subscribers receive
 * the cache's Connect stream.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class CacheOperators
{
    /// <summary>
    /// Static, so the counter is shared by all instances and each subscription's lock gets a
    /// distinct name; the first is suffixed _1.
    /// </summary>
    private static long requestId;

    public IObservable<IChangeSet<TDestination, TSource>> Run<TDestination, TSource>(
        IObservable<IChangeSet<TDestination, TSource>> source,
        Func<TDestination, IObservable<IChangeSet<TDestination, TSource>>> onItemUpdated,
        Func<TDestination, TSource> getTargetItem)
    {
        return Observable.Create<IChangeSet<TDestination, TSource>>(observer =>
        {
            var result = new CompositeDisposable();
            var namedLock = new NamedLock($"TransformManyOnItemUpdated_lock_{Interlocked.Increment(ref requestId)}");

            var destinationCache = new SourceCache<TDestination, TSource>(getTargetItem).AddTo(result);

            // DisposeMany disposes a wrapper when its source item is removed or replaced, which
            // removes that parent from the cache and ends its child subscription.
            source.Synchronize(namedLock)
                .Transform(x => new SynchronizedCacheSubscription<TDestination, TSource>(namedLock, destinationCache, x, onItemUpdated))
                .DisposeMany()
                .Subscribe()
                .AddTo(result);

            destinationCache.Connect()
                .Subscribe(observer)
                .AddTo(result);

            return result;
        });
    }

    private sealed class SynchronizedCacheSubscription<TDestination, TSource> : DisposableReactiveObject
    {
        public SynchronizedCacheSubscription(NamedLock namedLock, SourceCache<TDestination, TSource> outputCache,
            TDestination parent, Func<TDestination, IObservable<IChangeSet<TDestination, TSource>>> onItemUpdated)
        {
            Parent = parent;

            // Parents and children share one key space from getTargetItem, so a child whose key
            // equals a parent's replaces that entry.
            outputCache.AddOrUpdate(Parent);

            onItemUpdated(Parent)
                .Synchronize(namedLock)
                .OnItemRemoved(x => outputCache.Remove(x), true)
                .OnItemAdded(x => outputCache.AddOrUpdate(x))
                .OnItemUpdated((x, _) => outputCache.AddOrUpdate(x))
                .Subscribe()
                .AddTo(Anchors);

            Disposable.Create(() => outputCache.Remove(Parent)).AddTo(Anchors);
        }

        public TDestination Parent { get; }
    }
}
