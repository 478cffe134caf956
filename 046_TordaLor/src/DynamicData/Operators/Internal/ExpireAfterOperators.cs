/*
 * Flattens a keyed change stream: each source item and the items its many observable yields are
 * merged into one shared cache, whose changes go to the subscriber. A per-item subscription object
 * adds the item, mirrors its child stream into the cache, and on disposal removes the item. Source
 * and child notifications are serialized through one named lock per subscription.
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

internal sealed class ExpireAfterOperators
{
    /// <summary>
    /// Incremented with Interlocked so concurrent subscriptions get distinct lock names.
    /// </summary>
    private static long namedLockId;

    public IObservable<IChangeSet<TSource, TKey>> Create<TSource, TKey>(IObservable<IChangeSet<TSource, TKey>> source,
        Func<TSource, IObservable<IChangeSet<TSource, TKey>>> many, Func<TSource, TKey> keySelector) =>
        Observable.Create<IChangeSet<TSource, TKey>>(observer =>
        {
            var disposables = new CompositeDisposable();
            
            var state = new
            {
                Lock = new NamedLock($"TransformManyFlat.{Interlocked.Increment(ref namedLockId)}"),
                Destinations = new SourceCache<TSource, TKey>(keySelector).AddTo(disposables),
            };

            // DisposeMany disposes each wrapper when its source item is removed or replaced, which
            // removes that item's key from the cache.
            source
                .Synchronize(state.Lock).Transform(x => new ItemLifetimeSubscription<TSource, TKey>(state.Lock, state.Destinations, x, many))
                .DisposeMany()
                .Subscribe()
                .AddTo(disposables);
            // Disposing the returned composite ends the pipelines and the cache.
            state.Destinations.Connect().Subscribe(observer).AddTo(disposables);
            return disposables;
        });

    private sealed class ItemLifetimeSubscription<TSource, TKey> : DisposableReactiveObject
    {
        public ItemLifetimeSubscription(NamedLock @lock, SourceCache<TSource, TKey> destinations, TSource source, Func<TSource, IObservable<IChangeSet<TSource, TKey>>> many)
        {
            Parent = source;
            destinations.AddOrUpdate(source);
            Anchors.Add(
                many(source)
                    .Synchronize(@lock)
                    .OnItemRemoved(e => destinations.Remove(e))
                    .OnItemAdded(e => destinations.AddOrUpdate(e))
                    .OnItemUpdated((next,prev) => destinations.AddOrUpdate(next))
                    .Subscribe()
            );
            // Removes only the parent's key.
            Anchors.Add(Disposable.Create(() => destinations.Remove(source)));
        }

        public TSource Parent { get; }
    }
}
