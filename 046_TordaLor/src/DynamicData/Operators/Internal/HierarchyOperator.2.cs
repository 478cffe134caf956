/*
 * Merges each item of a keyed change stream, plus the items of a child stream produced for it,
 * into one cache that the subscriber watches. Each subscription gets its own lock, shared by the
 * source and every child stream, so cache writes never interleave. A node per source item writes
 * its item and children, and removes them when disposed.
 */
using System;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class HierarchyOperator
{
    /// <summary>
    /// Incremented once per subscription so each subscription's lock gets a distinct name.
    /// </summary>
    private static long GlobalIdx = 0;
    
    /// <summary>
    /// Puts each item and the children produced for it into one cache and removes the children when their parent is removed
    /// </summary>
    public IObservable<IChangeSet<TObject, TKey>> TransformToHierarchy<TObject, TKey>(IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childFactory, Func<TObject, TKey> keySelector)
    {
        return System.Reactive.Linq.Observable.Create<IChangeSet<TObject, TKey>>(SubscribeCore);

        IDisposable SubscribeCore(IObserver<IChangeSet<TObject, TKey>> observer)
        {
            var nodeLock = new NamedLock($"{nameof(HierarchyOperator)}{nameof(GlobalIdx)}{Interlocked.Increment(ref GlobalIdx)}");
            var anchors = new System.Reactive.Disposables.CompositeDisposable();
            var cache = new SourceCache<TObject, TKey>(keySelector).AddTo(anchors);
            source
                .Synchronize(nodeLock)
                .Transform(x => new HierarchyNode<TObject, TKey>(nodeLock, cache, x, childFactory))
                .DisposeMany()
                .Subscribe()
                .AddTo(anchors);
            cache
                .Connect()
                .Subscribe(observer)
                .AddTo(anchors);
            return anchors;
        }
    }

    private sealed class HierarchyNode<TObject, TKey> : DisposableReactiveObject
    {
        private readonly TObject parent;

        public HierarchyNode(NamedLock nodeLock, SourceCache<TObject, TKey> cache, TObject parent, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childFactory)
        {
            this.parent = parent;
            // Added before the child subscription starts.
            cache.AddOrUpdate(parent);
            childFactory(parent)
                    .Synchronize(nodeLock)
                    .OnItemRemoved(x => cache.Remove(x), invokeOnUnsubscribe: true)
                    .OnItemAdded(x => cache.AddOrUpdate(x))
                    .OnItemUpdated((x, previous) => cache.AddOrUpdate(x))
                    .Subscribe()
                .AddTo(Anchors);
            // Removes the parent by key on disposal.
            global::System.Reactive.Disposables.Disposable.Create(() => cache.Remove(parent))
                .AddTo(Anchors);
        }

        public TObject Parent => parent;
    }
}
