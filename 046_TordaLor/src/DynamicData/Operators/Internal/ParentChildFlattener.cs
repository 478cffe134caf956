/*
 * Merges a keyed stream of parents and each parent's own child stream into one keyed change set.
 * Each subscription gets its own cache. Every parent in the source becomes a node that adds the
 * parent and mirrors its children into that cache. The observer receives changes from the cache.
 * Parent and child updates share one lock, so cache writes do not interleave.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ParentChildFlattener
{
    /// <summary>
    /// Shared across all instances and incremented atomically, so each subscription's lock name
    /// gets a distinct suffix.
    /// </summary>
    private static long lockCounter;

    public IObservable<IChangeSet<T, TKey>> Flatten<T, TKey>(
        IObservable<IChangeSet<T, TKey>> source,
        Func<T, IObservable<IChangeSet<T, TKey>>> childrenSelector,
        Func<T, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<T, TKey>>(observer =>
        {
            var gate = new NamedLock($"{ResourceStrings.GetString(14514)}{Interlocked.Increment(ref lockCounter)}");
            var anchors = new CompositeDisposable();
            var cache = new SourceCache<T, TKey>(keySelector).AddTo(anchors);

            // DisposeMany disposes a node when its parent is removed or replaced, which takes its
            // entries out of the cache.
            source
                .Synchronize(gate)
                .Transform(x => new ParentNode<T, TKey>(gate, cache, x, childrenSelector))
                .DisposeMany()
                .Subscribe()
                .AddTo(anchors);

            cache
                .Connect()
                .Subscribe(observer)
                .AddTo(anchors);

            return anchors;
        });
    }

    private sealed class ParentNode<T, TKey> : DisposableReactiveObject
    {
        private readonly T parent;

        public ParentNode(NamedLock gate, SourceCache<T, TKey> cache, T parent, Func<T, IObservable<IChangeSet<T, TKey>>> childrenSelector)
        {
            this.parent = parent;

            cache.AddOrUpdate(parent);

            childrenSelector(parent)
                .Synchronize(gate)
                .OnItemRemoved(x => cache.Remove(x), true)
                .OnItemAdded(x => cache.AddOrUpdate(x))
                .OnItemUpdated((item, _) => cache.AddOrUpdate(item))
                .Subscribe()
                .AddTo(Anchors);

            // Disposing the node removes the parent itself from the cache.
            Disposable.Create(() => cache.Remove(parent)).AddTo(Anchors);
        }

        public T Parent => parent;
    }
}
