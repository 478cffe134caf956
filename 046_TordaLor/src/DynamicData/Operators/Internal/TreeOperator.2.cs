/*
 * Flattens a source of items and each item's child change sets into one keyed cache, which
 * subscribers observe. Each source item becomes a TreeNode that adds the item to the shared cache
 * and mirrors its children's adds, updates and removals into that cache. The source stream and
 * every child stream synchronize on one lock per subscription, so their cache writes do not
 * interleave.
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

internal sealed class TreeOperator
{
    /// <summary>
    /// Gives each subscription's lock a distinct name; Interlocked stops concurrent subscriptions
    /// from getting the same number.
    /// </summary>
    private static long counter;

    public IObservable<IChangeSet<TD, TKey>> ToHierarchy<TD, TKey>(IObservable<IChangeSet<TD, TKey>> source, Func<TD, IObservable<IChangeSet<TD, TKey>>> childrenSelector, Func<TD, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TD, TKey>>(
            (observer) =>
            {
                var result = new CompositeDisposable();
                var cache = new SourceCache<TD, TKey>(keySelector).AddTo(result);
                
                var Lock = new NamedLock($"Transform_{Interlocked.Increment(ref counter)}");
            
                // The empty Subscribe runs this pipeline only for its side effects on the cache.
                // DisposeMany disposes nodes that leave the source, which removes their items from
                // the cache.
                source
                    .Synchronize(Lock)
                    .Transform(x => new TreeNode<TD, TKey>(Lock, cache, x, childrenSelector))
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(result);

                // The observer sees only the cache's changes, never the source's own change sets.
                cache
                    .Connect()
                    .Subscribe(observer)
                    .AddTo(result);
                
                return result;
            });
    }
        
    private sealed class TreeNode<TD, TKey> : DisposableReactiveObject
    {
        public TreeNode(NamedLock lockObject, SourceCache<TD, TKey> cache, TD parent, Func<TD, IObservable<IChangeSet<TD, TKey>>> mapper)
        {
            Parent = parent;
            // Adds and updates both upsert by key, so a child with the same key as another item
            // replaces it.
            mapper(parent)
                .Synchronize(lockObject)
                .OnItemRemoved(x => cache.Remove(x))
                .OnItemAdded(x => cache.AddOrUpdate(x))
                .OnItemUpdated((current, previous) => cache.AddOrUpdate(current))
                .Subscribe()
                .AddTo(Anchors);
            cache.AddOrUpdate(parent);
            // Removes the parent from the cache when the node is disposed.
            Disposable.Create(() => cache.Remove(parent)).AddTo(Anchors);
        }

        public TD Parent { get; }
    }
}
