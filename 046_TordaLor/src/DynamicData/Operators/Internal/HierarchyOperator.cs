/*
 * Flattens a source change set and each item's child change sets into one keyed cache, which is
 * what subscribers see. Every source item becomes a node that adds itself to the shared cache and
 * mirrors its children into it. The source stream and all child streams are serialized on one lock
 * per subscription.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class HierarchyOperator
{
    /// <summary>
    /// Incremented atomically so that each subscription gets a distinct lock name.
    /// </summary>
    private static long operationCounter;
    
    public IObservable<IChangeSet<T, TKey>> CreateHierarchy<T, TKey>(
        IObservable<IChangeSet<T, TKey>> source,
        Func<T, IObservable<IChangeSet<T, TKey>>> childSelector,
        Func<T, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<T, TKey>>(
            observer =>
            {
                var namedLock = new NamedLock($"selectmany_{Interlocked.Increment(ref operationCounter)}");
                var disposable = new CompositeDisposable();
                var cache = new SourceCache<T, TKey>(keySelector).AddTo(disposable);
                // Nodes are built only for their side effects on the cache. DisposeMany disposes a
                // node when its source item is removed or replaced, which ends that node's child
                // subscription.
                source
                    .Synchronize(namedLock)
                    .Transform(x => new HierarchyNode<T, TKey>(namedLock, cache, x, childSelector))
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(disposable);
                cache
                    .Connect()
                    .Subscribe(observer)
                    .AddTo(disposable);

                return disposable;
            });
    }
    
    private sealed class HierarchyNode<T, TKey> : DisposableReactiveObject
    {
        public HierarchyNode(NamedLock sourceLock,
            SourceCache<T, TKey> cache,
            T item,
            Func<T, IObservable<IChangeSet<T, TKey>>> childSelector)
        {
            Parent = item;
            cache.AddOrUpdate(item);
            childSelector(Parent)
                .Synchronize(sourceLock)
                .OnItemRemoved(x => cache.Remove(x), true)
                .OnItemAdded(x => cache.AddOrUpdate(x))
                .OnItemUpdated((x, y) => cache.AddOrUpdate(x))
                .Subscribe()
                .AddTo(Anchors);
            // Runs when the node is disposed and removes the parent item from the cache by its
            // key.
            Disposable.Create(() => cache.Remove(item))
                .AddTo(Anchors);
        }
        
        public T Parent { get; }
    }
}
