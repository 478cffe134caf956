/*
 * Merges a keyed change stream with the change streams each of its items produces into one cache,
 * whose changes go to the subscriber. Each source item gets an ItemSubscription that adds the item
 * itself and mirrors adds, updates and removals from its inner stream. Outer and inner streams
 * share one lock gate, so their cache writes don't interleave. Disposing a subscription takes its
 * parent out of the cache.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using DynamicData;
using DynamicData.Kernel;
using TordaLor.Scaffolding;
using Splat;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyOperator
{
    /// <summary>
    /// Incremented once per subscription so each lock gets its own name.
    /// </summary>
    private static long count;
    
    public IObservable<IChangeSet<TObject, TKey>> MergeMany<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> selector,
        Func<TObject, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(
            observer =>
            {
                var anchors = new CompositeDisposable();
                var sharedLock = new Services.NamedLock($"MergeManyPreservingInner_{Interlocked.Increment(ref count)}");
                // Keyed by keySelector, so any item sharing a key with another overwrites it.
                var targetCache = new SourceCache<TObject, TKey>(keySelector).AddTo(anchors);
                targetCache
                    .Connect()
                    .Subscribe(observer)
                    .AddTo(anchors);
                source
                    .Synchronize(sharedLock)
                    .Transform(x => new ItemSubscription<TObject, TKey>(sharedLock, targetCache, x, selector))
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(anchors);
                return anchors;
            });
    }
        
    private sealed class ItemSubscription<TObject, TKey> : DisposableReactiveObject
    {
        public ItemSubscription(Services.NamedLock sharedLock, SourceCache<TObject, TKey> destination, TObject parent, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> selector)
        {
            Parent = parent;
            destination.AddOrUpdate(parent);
            selector(parent)
                .Synchronize(sharedLock)
                .OnItemRemoved(x => destination.Remove(x), true)
                .OnItemAdded(x => destination.AddOrUpdate(x))
                .OnItemUpdated((x, _) => destination.AddOrUpdate(x))
                .Subscribe()
                .AddTo(Anchors);
            Disposable
                .Create(() => destination.Remove(Parent))
                .AddTo(Anchors);
        }

        public TObject Parent { get; }
    }    
}
