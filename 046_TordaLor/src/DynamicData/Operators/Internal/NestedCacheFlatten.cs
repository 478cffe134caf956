/*
 * Flattens a keyed stream of parent items into one cache holding each parent plus every item that
 * parent's nested stream produces. Each subscription to Run gets its own cache and lock, and each
 * parent becomes a container that writes its nested items into that cache. The outer source and
 * every nested stream synchronize on the same lock, so their notifications are serialized.
 */
using System;
using System.Threading;
using JetBrains.Annotations;
using DynamicData;
using DynamicData.Kernel;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class NestedCacheFlatten
{
    private static long lockCounter;
    
    [NotNull]
    [ItemNotNull]
    public IObservable<IChangeSet<TObject, TKey>> Run<TObject, TKey>(
        [NotNull] IObservable<IChangeSet<TObject, TKey>> source,
        [NotNull] Func<TObject, IObservable<IChangeSet<TObject, TKey>>> resubscribe,
        [NotNull] Func<TObject, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(
            observer =>
            {
                // The shared counter gives each subscription's lock a distinct name.
                var syncObject = new NamedLock($"nested cache lock {Interlocked.Increment(ref lockCounter)}");
                var disposable = new CompositeDisposable();
                var cache = new SourceCache<TObject, TKey>(keySelector).AddTo(disposable);

                // DisposeMany disposes a container when its parent is removed or replaced, which
                // runs its anchors and removes the parent from the cache.
                source.Synchronize(syncObject)
                     .Transform(x => new NestedItemContainer<TObject, TKey>(syncObject, cache, x, resubscribe))
                     .DisposeMany()
                     .Subscribe()
                     .AddTo(disposable);

                // Subscribers receive the flattened cache's changes, not the source's.
                cache.Connect().Subscribe(observer).AddTo(disposable);

                return disposable;
            });
    }
    
    private sealed class NestedItemContainer<TObject, TKey> : DisposableReactiveObject
    {
        public NestedItemContainer(NamedLock syncObject, SourceCache<TObject, TKey> cache, TObject item, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> resubscribe)
        {
            Parent = item;
            // Disposing the container removes the parent from the cache.
            Disposable.Create(() => cache.Remove(item)).AddTo(Anchors);

            resubscribe(item)
                .Synchronize(syncObject)
                .OnItemRemoved(x => cache.Remove(x), true)
                .OnItemAdded(x => cache.AddOrUpdate(x))
                .OnItemUpdated((y, _) => cache.AddOrUpdate(y))
                .Subscribe()
                .AddTo(Anchors);
            
            cache.AddOrUpdate(item);
        }

        public TObject Parent { get; }
    }
}
