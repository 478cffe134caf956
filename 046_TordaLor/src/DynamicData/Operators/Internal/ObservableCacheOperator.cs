/*
 * Merges a source change set stream and, for each source item, the child stream from fetchNext
 * into one keyed cache streamed to the subscriber. Each subscription owns its cache and a lock
 * shared by the source and child streams, so cache writes never interleave. Removing a source item
 * disposes its tracker.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ObservableCacheOperator
{
    /// <summary>
    /// Incremented atomically so each subscription's lock gets a distinct name.
    /// </summary>
    private static long lockCounter;

    public IObservable<IChangeSet<TObject, TKey>> RecursiveFetch<TObject, TKey>(IObservable<IChangeSet<TObject, TKey>> src, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> fetchNext,
        Func<TObject, TKey> keyExtractor)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>((obs) =>
        {
            var queue = new NamedLock($"RecursiveFetch#{Interlocked.Increment(ref lockCounter)}");
            var anchors = new CompositeDisposable();
            
            // Parents and children share one key space, so equal keys overwrite each other.
            var cache = new SourceCache<TObject, TKey>(keyExtractor).AddTo(anchors);

            src
                .Synchronize(queue)
                .Transform(item => new ItemTracker<TObject, TKey>(queue, cache, item, fetchNext))
                .DisposeMany()
                .Subscribe()
                .AddTo(anchors);

            // Disposing the returned anchors ends the source, child and cache subscriptions
            // together.
            cache.Connect().Subscribe(obs).AddTo(anchors);

            return anchors;
        });
    }

    private sealed class ItemTracker<TObject, TKey> : DisposableReactiveObject
    {
        public ItemTracker(NamedLock queue, SourceCache<TObject, TKey> destination, TObject parent, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> createChildren)
        {
            Parent = parent;

            destination.AddOrUpdate(parent);

            createChildren(Parent).Synchronize(queue)
                .OnItemRemoved((change) => destination.Remove(change))
                .OnItemAdded((change) => destination.AddOrUpdate(change))
                .OnItemUpdated((change, previous) => destination.AddOrUpdate(change))
                .Subscribe()
                .AddTo(Anchors);

            // Added after the child subscription, so disposal stops child updates before the
            // parent is removed.
            Disposable.Create(() => destination.Remove(Parent)).AddTo(Anchors);
        }

        public TObject Parent { get; }
    }
}
