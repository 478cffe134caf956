/*
 * Flattens a keyed stream of parents, plus each parent's own child change stream, into one cache
 * whose changes go to the subscriber. Each subscription gets its own cache and lock, and every
 * parent is wrapped in a ChildItem that adds the parent and mirrors its children into the cache.
 * Parent and child streams lock on the same object, so cache writes never interleave. When
 * DisposeMany disposes a ChildItem, its child subscription stops and the parent's entry is
 * removed.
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

internal sealed class ChildMergeOperator
{
    /// <summary>
    /// Shared by every instance and incremented atomically, so each subscription's lock gets a
    /// distinct name.
    /// </summary>
    private static long Counter;

    public IObservable<IChangeSet<T, TKey>> MergeMany<T, TKey>(
        IObservable<IChangeSet<T, TKey>> source,
        Func<T, IObservable<IChangeSet<T, TKey>>> childSelector,
        Func<T, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<T, TKey>>(
            observer =>
            {
                var subscriberDisposable = new CompositeDisposable();
                var lock1 = new NamedLock($"MergeManyNested.Resolver.{Interlocked.Increment(ref Counter)}");
                var childCache = new SourceCache<T, TKey>(keySelector).AddTo(subscriberDisposable);

                // The observer is attached before the source subscription starts writing to the
                // cache.
                childCache
                   .Connect()
                   .Subscribe(observer)
                   .AddTo(subscriberDisposable);

                var nested = source
                            .Synchronize(lock1)
                            .Transform(
                                 x =>
                                 {
                                     return new ChildItem<T, TKey>(lock1, childCache, x, childSelector);
                                 })
                            .DisposeMany()
                            .Subscribe();
                    
                nested.AddTo(subscriberDisposable);

                return subscriberDisposable;
            });
    }

    private sealed class ChildItem<T, TKey> : DisposableReactiveObject
    {
        public ChildItem(NamedLock @lock, SourceCache<T, TKey> childCache, T parent, Func<T, IObservable<IChangeSet<T, TKey>>> childSelector)
        {
            Parent = parent;

            // Parents and children share one key space, so a child whose key matches a parent's
            // key replaces that entry.
            childCache.AddOrUpdate(parent);

            var nested = childSelector(parent)
                        .Synchronize(@lock)
                        .OnItemRemoved(item => childCache.Remove(item))
                        .OnItemAdded(item => childCache.AddOrUpdate(item))
                        .OnItemUpdated((next, _) => childCache.AddOrUpdate(next))
                        .Subscribe();

            nested.AddTo(Anchors);

            Disposable.Create(() => childCache.Remove(parent)).AddTo(Anchors);
        }

            
        public T Parent { get; }
    }
}
