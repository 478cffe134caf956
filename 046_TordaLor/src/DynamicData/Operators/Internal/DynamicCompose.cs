/*
 * Merges a keyed change stream with each item's child change streams into one flat keyed cache for
 * subscribers. Each source item is wrapped in a ChildItemCache that writes the item and its
 * children into a shared cache. When the item is removed or the subscription ends, disposing the
 * wrapper takes them out again.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using DynamicData.Kernel;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class DynamicCompose
{
    /// <summary>
    /// Incremented once per subscription so each lock gets a distinct name.
    /// </summary>
    private static long SequenceId;

    private sealed class ChildItemCache<TDestination, TKey> : DisposableReactiveObject
    {
        public ChildItemCache(NamedLock updateLock, SourceCache<TDestination, TKey> cache, TDestination parent, Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> childrenSelector)
        {
            Parent = parent;
            // With invokeOnUnsubscribe, children still present are removed from the shared cache
            // when the wrapper is disposed.
            childrenSelector(Parent).Synchronize(updateLock)
                .OnItemRemoved(v => cache.Remove(v), invokeOnUnsubscribe: true)
                .OnItemAdded(v => cache.AddOrUpdate(v))
                .OnItemUpdated((v, _) => cache.AddOrUpdate(v))
                .Subscribe()
                .AddTo(Anchors);
            Disposable.Create(() => cache.Remove(Parent)).AddTo(Anchors);
            // The parent is added after its children subscription starts; the disposable above
            // removes it on disposal.
            cache.AddOrUpdate(Parent);
        }

        public TDestination Parent { get; }
    }

    public IObservable<IChangeSet<TDestination, TKey>> MergeNestedChanges<TDestination, TKey>(
        IObservable<IChangeSet<TDestination, TKey>> source,
        Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> childrenSelector, Func<TDestination, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TDestination, TKey>>(obs =>
        {
            var result = new CompositeDisposable();
            
            var resultCache = new SourceCache<TDestination, TKey>(keySelector).AddTo(result);
            
            var sequenceId = Interlocked.Increment(ref SequenceId);
            var updateLock = new NamedLock($"[DynamicCompose] Update sync #{sequenceId}");
            // Source and child notifications share this lock, so writes to the result cache never
            // interleave.
            source.Synchronize(updateLock)
                .Transform(v => new ChildItemCache<TDestination, TKey>(updateLock, resultCache, v, childrenSelector))
                .DisposeMany()
                .Subscribe()
                .AddTo(result);
            
            resultCache.Connect().Subscribe(obs).AddTo(result);
            
            return result;
        });
    }
}
