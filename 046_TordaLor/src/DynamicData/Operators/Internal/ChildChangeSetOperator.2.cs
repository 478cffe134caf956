/*
 * Flattens a keyed stream of parents, plus each parent's own child change stream, into one cache
 * whose changes reach the subscriber. Each parent becomes a ChildItem that writes itself and its
 * children into that cache under a lock shared with the source.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ChildChangeSetOperator
{
    /// <summary>
    /// Shared across all instances so each subscription gets a distinct lock name.
    /// </summary>
    private static long _counter;

    public IObservable<IChangeSet<TParent, TKey>> MergeChildChangeSets<TParent, TKey>(
        IObservable<IChangeSet<TParent, TKey>> source,
        Func<TParent, IObservable<IChangeSet<TParent, TKey>>> childFactory,
        Func<TParent, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TParent, TKey>>(observer =>
        {
            var cacheLock = new NamedLock($"{nameof(ChildChangeSetOperator)}.{Interlocked.Increment(ref _counter)}");
            var disposable = new CompositeDisposable();
            var cache = new SourceCache<TParent, TKey>(keySelector).AddTo(disposable);

            // DisposeMany disposes a ChildItem when its parent is removed or replaced, taking that
            // parent and its children out of the cache.
            source.Synchronize(cacheLock)
                .Transform(x => new ChildItem<TParent, TKey>(cacheLock, cache, x, childFactory))
                .DisposeMany()
                .Subscribe()
                .AddTo(disposable);

            cache.Connect()
                .Subscribe(observer)
                .AddTo(disposable);

            return disposable;
        });
    }

    private sealed class ChildItem<TParent, TKey> : DisposableReactiveObject
    {
        private readonly TParent parent;

        public ChildItem(
            NamedLock cacheLock,
            SourceCache<TParent, TKey> cache,
            TParent item,
            Func<TParent, IObservable<IChangeSet<TParent, TKey>>> childFactory)
        {
            parent = item;

            cache.AddOrUpdate(item);

            // Uses the source's lock so cache edits never interleave; the true flag also removes
            // remaining children when this subscription is disposed.
            childFactory(item)
                .Synchronize(cacheLock)
                .OnItemRemoved(itemChild => cache.Remove(itemChild), true)
                .OnItemAdded(itemChild => cache.AddOrUpdate(itemChild))
                .OnItemUpdated((newChild, _) => cache.AddOrUpdate(newChild))
                .Subscribe()
                .AddTo(Anchors);

            // On disposal the parent itself also leaves the cache.
            Disposable.Create(() => cache.Remove(item)).AddTo(Anchors);
        }

        public TParent Parent => parent;
    }
}
