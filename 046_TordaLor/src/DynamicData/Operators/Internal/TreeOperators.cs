/*
 * Flattens a parent-and-children structure into one keyed cache, whose change sets are what
 * subscribers receive. Each source item becomes a node that adds the item and the items of its
 * factory-built child stream to the cache. The node owns that subscription and the removal of its
 * parent. One lock per subscription serializes every write to the cache.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using log4net;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class TreeOperators
{
    private static long lockCounter;

    public IObservable<IChangeSet<TObject, TKey>> TransformToTree<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> sourceStream,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> destinationStreamFactory,
        Func<TObject, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(
            observer =>
            {
                var parentCompositeDisposable = new CompositeDisposable();
                
                var destinationCache = new SourceCache<TObject, TKey>(keySelector)
                    .AddTo(parentCompositeDisposable);

                // Each subscription gets its own uniquely numbered lock. It is shared with every
                // node's child stream, so the source and all child streams never write to the
                // cache at once.
                var gate = new NamedLock($"TransformToTreeLock#{Interlocked.Increment(ref lockCounter)}");
                
                // Connected before the source is subscribed, so items added while the first nodes
                // are built already reach the observer.
                destinationCache
                    .Connect()
                    .Subscribe(observer)
                    .AddTo(parentCompositeDisposable);
                
                // DisposeMany disposes a node when its source item is removed or replaced, and
                // that disposal removes the parent entry from the cache.
                sourceStream
                    .Synchronize(gate)
                    .Transform(item => new TreeNode<TObject, TKey>(gate, destinationCache, item, destinationStreamFactory))
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(parentCompositeDisposable);
                
                return parentCompositeDisposable;
            });
    }
    
    private sealed class TreeNode<TObject, TKey> : DisposableReactiveObject
    {
        private readonly TObject parent;

        public TreeNode(
            NamedLock gate,
            SourceCache<TObject, TKey> cache,
            TObject parent,
            Func<TObject, IObservable<IChangeSet<TObject, TKey>>> destinationStreamFactory)
        {
            this.parent = parent;
            
            // Children are subscribed before the parent is added, so children emitted
            // synchronously enter the cache ahead of it. Parents and children share one key space,
            // and an item whose key is already present replaces that entry.
            destinationStreamFactory(parent)
                .Synchronize(gate)
                .OnItemRemoved(item => cache.Remove(item))
                .OnItemAdded(item => cache.AddOrUpdate(item))
                .OnItemUpdated((cur, prev) => cache.AddOrUpdate(cur))
                .Subscribe()
                .AddTo(Anchors);

            cache.AddOrUpdate(parent);
            
            Disposable
                .Create(() => cache.Remove(parent))
                .AddTo(Anchors);
        }

        public TObject Parent => parent;
    }
}
