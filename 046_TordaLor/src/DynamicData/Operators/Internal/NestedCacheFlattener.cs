/*
 * Flattens a stream of parent items, each able to produce its own child change-set stream, into
 * one change-set stream that holds parents and children together. Each subscription builds its own
 * cache and lock. Every parent gets a scope that adds the parent, mirrors its children's changes
 * into the cache, and removes the parent when disposed. Subscribers receive the cache's change
 * stream.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class NestedCacheFlattener
{
    /// <summary>
    /// Shared by all subscriptions and incremented atomically, so each subscription's lock name
    /// gets a distinct suffix.
    /// </summary>
    private static long lockIdCounter;

    public IObservable<IChangeSet<TObject, TKey>> MergeNestedCaches<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childFactory,
        Func<TObject, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(observer =>
        {
            var cacheLock = new NamedLock($"{ResourceStrings.GetString(10304)}{Interlocked.Increment(ref lockIdCounter)}");
            var anchors = new CompositeDisposable();
            var cache = new SourceCache<TObject, TKey>(keySelector).AddTo(anchors);

            // DisposeMany disposes a parent's scope when that parent is removed or replaced, which
            // ends its child subscription.
            source
                .Synchronize(cacheLock)
                .Transform(item => new ParentItemScope<TObject, TKey>(cacheLock, cache, item, childFactory))
                .DisposeMany()
                .Subscribe()
                .AddTo(anchors);

            // Disposing the returned composite ends the parent pipeline, the cache and this link
            // together.
            cache.Connect().Subscribe(observer).AddTo(anchors);
            return anchors;
        });
    }

    private sealed class ParentItemScope<TObject, TKey> : DisposableReactiveObject
    {
        private readonly TObject parent;

        public ParentItemScope(
            NamedLock cacheLock,
            SourceCache<TObject, TKey> cache,
            TObject parent,
            Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childFactory)
        {
            this.parent = parent;
            cache.AddOrUpdate(parent);

            // Uses the same lock as the parent pipeline, so child writes never interleave with
            // parent writes to the cache.
            childFactory(parent)
                .Synchronize(cacheLock)
                .OnItemRemoved(x => cache.Remove(x), true)
                .OnItemAdded(x => cache.AddOrUpdate(x))
                .OnItemUpdated((updated, _) => cache.AddOrUpdate(updated))
                .Subscribe()
                .AddTo(Anchors);

            // When the scope is disposed, the parent's own entry is removed from the cache.
            Disposable.Create(() => cache.Remove(parent)).AddTo(Anchors);
        }

        public TObject Parent => parent;
    }
}
