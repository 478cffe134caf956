/*
 * Flattens a parent stream and each parent's child streams into one keyed change set. Every
 * subscription gets its own cache and lock. Each source item becomes a TreeNode, which adds the
 * item to the shared cache and mirrors its child stream's adds, updates and removals into that
 * cache. Subscribers see only the cache's changes.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Services;
using TordaLor.Scaffolding;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ChildTreeOperator
{
    /// <summary>
    /// Shared across all subscriptions and incremented atomically, so every lock gets a distinct
    /// name.
    /// </summary>
    private static long lockCounter;

    public IObservable<IChangeSet<TDestination, TKey>> BuildTree<TDestination, TKey>(IObservable<IChangeSet<TDestination, TKey>> source, Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> childSelector, Func<TDestination, TKey> keySelector)
    {
        return Observable.Create(delegate (IObserver<IChangeSet<TDestination, TKey>> observer)
        {
            CompositeDisposable compositeDisposable = new CompositeDisposable();
            SourceCache<TDestination, TKey> cache = new SourceCache<TDestination, TKey>(keySelector).AddTo(compositeDisposable);
            // One lock per subscription, shared by the source and every child stream, so all
            // writes to the cache are serialized.
            NamedLock idLock = new NamedLock($"{{{21}}}_lock" + Interlocked.Increment(ref lockCounter));
            // DisposeMany disposes a node when its item is removed or replaced, which ends that
            // node's child subscription.
            source.Synchronize(idLock).Transform((TDestination t) => new TreeNode<TDestination, TKey>(idLock, cache, t, childSelector), (IObservable<Func<TDestination, bool>>)null).DisposeMany()
                .Subscribe()
                .AddTo(compositeDisposable);
            // The observer is connected to the cache rather than to the source.
            cache.Connect()
                .Subscribe(observer)
                .AddTo(compositeDisposable);
            return compositeDisposable;
        });
    }

    private sealed class TreeNode<TDestination, TKey> : DisposableReactiveObject
    {
        private readonly TDestination parent;

        public TDestination Parent => parent;

        public TreeNode(NamedLock @lock, SourceCache<TDestination, TKey> cache, TDestination parent, Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> childSelector)
        {
            this.parent = parent;
            cache.AddOrUpdate(parent);
            // Child streams take the same lock as the source, so their cache writes cannot
            // interleave with the source's.
            IObservable<IChangeSet<TDestination, TKey>> observable = childSelector(parent).Synchronize(@lock);
            observable.OnItemRemoved(delegate (TDestination t)
            {
                cache.Remove(t);
            }).OnItemAdded(delegate (TDestination t)
            {
                cache.AddOrUpdate(t);
            }).OnItemUpdated(delegate (TDestination t, TDestination _)
            {
                cache.AddOrUpdate(t);
            })
                .Subscribe()
                .AddTo(base.Anchors);
            // Disposing the node's anchors removes the parent from the cache.
            Disposable.Create(delegate
            {
                cache.Remove(parent);
            }).AddTo(base.Anchors);
        }
    }
}
