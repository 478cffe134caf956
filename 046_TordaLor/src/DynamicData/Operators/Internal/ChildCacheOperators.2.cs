/*
 * Flattens a stream of keyed items, plus the child change sets each item produces, into one cache
 * stream. Each source item becomes a ChildCacheItem that adds itself to a shared SourceCache and
 * mirrors its children into it. The cache's Connect output feeds the subscriber. One lock per
 * subscription serializes the source stream and every child stream, so cache writes never
 * interleave.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ChildCacheOperators
{
    /// <summary>
    /// Shared by all instances and subscriptions, and only changed atomically, so each subscription
    /// gets its own lock name number.
    /// </summary>
    private static long Count;
        
    public IObservable<IChangeSet<TDestination, TKey>> NestedTransformImpl<TDestination, TKey>(IObservable<IChangeSet<TDestination, TKey>> source, Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> transform, Func<TDestination, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TDestination, TKey>>((target) =>
            {
                var disposable = new CompositeDisposable();
                // Parents and their children live together under keySelector keys, so an item with
                // the same key as another replaces it. Removing either one removes the shared
                // entry. Children are not passed through transform again.
                var internalTree = new SourceCache<TDestination, TKey>(keySelector).AddTo(disposable);

                // For example, the first subscription gets "ChildCacheOperators #1" and the next
                // gets "ChildCacheOperators #2".
                var executer = $"{GetType().Name} #{Interlocked.Increment(ref Count)}";
                var nestedLock = new NamedLock(executer);
                // DisposeMany disposes a ChildCacheItem when its source item is removed or
                // replaced. That drops its child subscription and removes its parent from the
                // tree. The Subscribe has no handler because all effects go into internalTree.
                source
                    .Synchronize(nestedLock)
                    .Transform((item) => new ChildCacheItem<TDestination, TKey>(nestedLock, internalTree, item, transform))
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(disposable);
                // Connect emits the tree's current contents first, then every later change.
                internalTree
                    .Connect()
                    .Subscribe(target)
                    .AddTo(disposable);

                return disposable;
            }
        );
    }

    private sealed class ChildCacheItem<TDestination, TKey> : DisposableReactiveObject
    {
        /// <summary>
        /// Child writes go through hostLock, the same lock the source stream uses. The children are
        /// subscribed before Parent is added, so any child emitted at subscription reaches the tree
        /// first.
        /// </summary>
        public ChildCacheItem(NamedLock hostLock, SourceCache<TDestination, TKey> internalTree, TDestination parent, Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> transform)
        {
            Parent = parent;
            transform(Parent)
                .Synchronize(hostLock)
                .OnItemRemoved((removedItem) => internalTree.Remove(removedItem), true)
                .OnItemAdded((addedItem) => internalTree.AddOrUpdate(addedItem))
                .OnItemUpdated((changedItem, _) => internalTree.AddOrUpdate(changedItem))
                .Subscribe()
                .AddTo(Anchors);
            // Runs when the item is disposed, taking Parent out of the tree.
            Disposable
                .Create(() => internalTree.Remove(Parent))
                .AddTo(Anchors);
            internalTree.AddOrUpdate(Parent);
        }
            
        public TDestination Parent { get;}
    }
}
