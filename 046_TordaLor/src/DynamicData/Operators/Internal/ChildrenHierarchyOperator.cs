/*
 * Flattens a tree of parents into one keyed cache. Each parent from the source stream is wrapped
 * in a ChildNode, which adds the parent to a shared SourceCache and copies its children's
 * additions, updates and removals into that cache. The parent stream and every child stream
 * synchronize on one lock per subscription. Subscribers receive the cache's change sets.
 */
namespace TordaLor.DynamicData.Operators.Internal
{
    using System;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Threading;
    using global::DynamicData;
    using TordaLor.Scaffolding;
    using TordaLor.Services;

    /// <summary>
    /// Merges the parents and their children into a single flat change set.
    /// </summary>
    internal sealed class ChildrenHierarchyOperator
    {
        /// <summary>
        /// Shared by all subscriptions, so each subscription's lock gets a distinct name.
        /// </summary>
        private static long lockCounter;

        public IObservable<IChangeSet<TParent, TKey>> BindChildren<TParent, TKey>(IObservable<IChangeSet<TParent, TKey>> parentsObservable, Func<TParent, IObservable<IChangeSet<TParent, TKey>>> childrenSelector, Func<TParent, TKey> keySelector)
            where TParent : class, IDisposable
            where TKey : notnull
        {
            return Observable.Create<IChangeSet<TParent, TKey>>(
                observer =>
                {
                    var anchors = new CompositeDisposable();
                        
                    var groupLock = new NamedLock("TreeFlatten_" + $"qkyquxiwmp-{Interlocked.Increment(ref lockCounter)}"); // Ensure isolation for nested trees

                    var trees = new SourceCache<TParent, TKey>(keySelector).AddTo(anchors);

                    // DisposeMany disposes a ChildNode when its parent leaves the stream, which
                    // removes that parent from the cache.
                    parentsObservable.Synchronize(groupLock)
                        .Transform(parent => new ChildNode<TParent, TKey>(groupLock, trees, parent, childrenSelector))
                        .DisposeMany()
                        .Subscribe()
                        .AddTo(anchors);

                    // Connect first emits the items already in the cache, so parents added above
                    // are not missed.
                    trees.Connect().Subscribe(observer).AddTo(anchors);
                    return anchors;
                });
        }

        private sealed class ChildNode<TParent, TKey> : DisposableReactiveObject where TParent : class, IDisposable where TKey : notnull
        {
            public ChildNode(NamedLock groupLock, SourceCache<TParent, TKey> cache, TParent parent, Func<TParent, IObservable<IChangeSet<TParent, TKey>>> childrenSelector)
            {
                Parent = parent;

                // Children use the same keySelector, so a child with an existing key overwrites
                // that entry.
                childrenSelector(Parent).Synchronize(groupLock).OnItemRemoved(x => cache.Remove(x)).OnItemAdded(x => cache.AddOrUpdate(x)).OnItemUpdated((n, o) => cache.AddOrUpdate(n)).Subscribe().AddTo(Anchors);

                // Disposing the node removes the parent from the cache.
                Disposable.Create(() => cache.Remove(Parent)).AddTo(Anchors);

                cache.AddOrUpdate(Parent);
            }

            public TParent Parent { get; }
        }
    }
}
