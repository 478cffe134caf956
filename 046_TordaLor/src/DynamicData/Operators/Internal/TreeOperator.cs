/*
 * Merges a keyed change stream and the child streams of its items into one shared cache, whose
 * changes go to the subscriber. Each source item gets a TreeNode that adds the item, mirrors the
 * item's child stream into the same cache, and removes the item when disposed. One lock per
 * subscription serializes the source and all child streams.
 */
using System;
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
    /// Shared across all subscriptions, so the Interlocked increment gives each lock name a
    /// distinct number even when subscriptions happen concurrently.
    /// </summary>
    private static long currentId;
    
    public IObservable<IChangeSet<TSource, TKey>> ToTree<TSource, TKey>(
        IObservable<IChangeSet<TSource, TKey>> source,
        Func<TSource, IObservable<IChangeSet<TSource, TKey>>> onItemAdded,
        Func<TSource, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TSource, TKey>>(Subscribe);

        IDisposable Subscribe(IObserver<IChangeSet<TSource, TKey>> observer)
        {
            var anchors = new CompositeDisposable();
                
            var observableCache = new SourceCache<TSource, TKey>(keySelector).AddTo(anchors);
            observableCache.Connect()
                .Subscribe(observer)
                .AddTo(anchors);
            
            var locker = new NamedLock($"FlatMapObservable_{Interlocked.Increment(ref currentId)}");
            // DisposeMany disposes a node when its source item is removed or replaced, which ends
            // its child subscription and removes the parent from the cache.
            source
                .Synchronize(locker)
                .Transform(sourceItem => new TreeNode<TSource, TKey>(locker, observableCache, sourceItem, onItemAdded))
                .DisposeMany()
                .Subscribe()
                .AddTo(anchors);
            
            return anchors;
        }
    }
    
    private sealed class TreeNode<TSource, TKey> : DisposableReactiveObject
    {
        private readonly TSource parent;

        public TreeNode(
            NamedLock locker, 
            SourceCache<TSource, TKey> observableCache, 
            TSource item,
            Func<TSource, IObservable<IChangeSet<TSource, TKey>>> onItemAdded)
        {
            this.parent = item;

            observableCache.AddOrUpdate(item);
            
            // Child updates re-add the new value under its key, and the true flag makes removal
            // also run for remaining children on unsubscribe.
            onItemAdded(item)
                .Synchronize(locker)
                .OnItemRemoved(observableCache.Remove, true)
                .OnItemAdded(observableCache.AddOrUpdate)
                .OnItemUpdated((next, _) => observableCache.AddOrUpdate(next))
                .Subscribe()
                .AddTo(this.Anchors);
            
            Disposable
                .Create(() => observableCache.Remove(item))
                .AddTo(this.Anchors);
        }

        public TSource Parent => parent;
    }
}
