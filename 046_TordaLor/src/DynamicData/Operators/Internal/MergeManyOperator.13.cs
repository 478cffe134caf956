/*
 * Flattens a keyed change-set stream where each item also yields its own change-set stream, so
 * that parents and everything their child streams emit land in one shared SourceCache whose
 * changes are sent to the observer. Each subscription gets its own lock, and both the source and
 * every child stream are synchronized on it, so their writes to the cache are serialized.
 * Disposing the subscription disposes the cache and all child subscriptions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyOperator
{
    /// <summary>
    /// Counter that gives each subscription's lock a distinct name; Interlocked keeps it unique
    /// across threads.
    /// </summary>
    private static long KeyLockIdx;
        
    public IObservable<IChangeSet<TDestination, TKey>> Merge<TDestination, TKey>(IObservable<IChangeSet<TDestination, TKey>> source, Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> selector, Func<TDestination, TKey> keyProvider)
    {
        return Observable.Create<IChangeSet<TDestination, TKey>>(
            observer =>
            {
                var anchors = new CompositeDisposable();

                var dataSource = new SourceCache<TDestination, TKey>(keyProvider).AddTo(anchors);
                var keyLock = new NamedLock($"DataSourceKeyLock.{Interlocked.Increment(ref KeyLockIdx)}");

                // DisposeMany disposes a parent's ChildCacheSubscription when that parent is
                // removed or replaced, which ends its child stream.
                source.
                    Synchronize(keyLock).
                    Transform(
                        parent => new ChildCacheSubscription<TDestination, TKey>(keyLock, dataSource, parent, selector)
                    ).DisposeMany().
                    Subscribe().
                    AddTo(anchors);

                dataSource.
                    Connect().
                    Subscribe(observer).
                    AddTo(anchors);
                    
                return anchors;
            });
    }

    private sealed class ChildCacheSubscription<TDestination, TKey> : DisposableReactiveObject
    {
        private readonly TDestination _target;

        public ChildCacheSubscription(
            NamedLock keyLock,
            SourceCache<TDestination, TKey> dataSource, 
            TDestination target,
            Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> selector)
        {
            _target = target;
                
            // The parent is stored under keyProvider's key, so a child item with the same key
            // replaces it.
            dataSource.AddOrUpdate(target);
                
            Disposable.Create(() => dataSource.Remove(target)).AddTo(Anchors);

            // Child adds and updates overwrite by key in the shared cache, so children emitting
            // equal keys replace each other's entries.
            selector(target).
                Synchronize(keyLock).
                OnItemRemoved(x =>
                {
                    dataSource.Remove(x);
                }).
                OnItemAdded(x =>
                {
                    dataSource.AddOrUpdate(x);
                }).
                OnItemUpdated((next, _) =>
                {
                    dataSource.AddOrUpdate(next);
                }).
                Subscribe().
                AddTo(Anchors);
        }

        public TDestination Parent => _target;
    }
}
