/*
 * Merges a keyed change-set stream with per-item child streams into one flat cache that the
 * subscriber observes. For each source item, an item subscription adds the item to a private
 * SourceCache and mirrors the adds, updates and removes of the stream the selector returns for it.
 * When the source removes or replaces an item, DisposeMany disposes its subscription, which
 * removes that parent from the cache. Each subscription gets its own lock, shared by the source
 * and all child streams, so writes to the cache happen one at a time.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Scaffolding;
using TordaLor.Services;
using System.Reactive.Linq;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ChildStreamOperators
{
    /// <summary>
    /// Static counter that gives each subscription's lock a distinct name; Interlocked keeps the
    /// names unique across threads.
    /// </summary>
    private static long ScopeId;

    public IObservable<IChangeSet<TSource, TKey>> ConnectItemStreams<TSource, TKey>(
        IObservable<IChangeSet<TSource, TKey>> source,
        Func<TSource,IObservable<IChangeSet<TSource, TKey>>> scopeSelector,
        Func<TSource, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TSource, TKey>>(observer => DynamicScopeInner(source, observer, keySelector, scopeSelector));
    }
    
    private IDisposable? DynamicScopeInner<TSource, TKey>(IObservable<IChangeSet<TSource, TKey>> source, 
        IObserver<IChangeSet<TSource, TKey>> observer, 
        Func<TSource, TKey> keySelector, 
        Func<TSource, IObservable<IChangeSet<TSource, TKey>>> scopeSelector)
    {
        var disposable = new CompositeDisposable();
        var lock1 = new NamedLock($"{nameof(ConnectItemStreams)}/{Interlocked.Increment(ref ScopeId)}");
        var scopeCacheItems = new SourceCache<TSource, TKey>(keySelector).AddTo(disposable);
        // If the source emits synchronously on subscribe, the cache is filled before the observer
        // connects, and Connect then delivers those items as its first change set.
        source
            .Synchronize(lock1)
            .Transform(value => new ItemSubscription<TSource, TKey>(lock1, scopeCacheItems, value, scopeSelector))
            .DisposeMany()
            .Subscribe()
            .AddTo(disposable);
        scopeCacheItems
            .Connect()
            .Subscribe(observer)
            .AddTo(disposable);
        return disposable;
    }

    private sealed class ItemSubscription<TSource, TKey> : DisposableReactiveObject
    {
        public ItemSubscription(NamedLock @lock, SourceCache<TSource, TKey> scopeCacheItems, TSource parent, Func<TSource, IObservable<IChangeSet<TSource, TKey>>> scopeSelector)
        {
            Parent = parent;
            scopeCacheItems.AddOrUpdate(Parent);
            scopeSelector(Parent)
                .Synchronize(@lock)
                .OnItemRemoved(value => scopeCacheItems.Remove(value))
                .OnItemAdded(scopeCacheItems.AddOrUpdate)
                .OnItemUpdated((value, _) => scopeCacheItems.AddOrUpdate(value))
                .Subscribe()
                .AddTo(Anchors);

            // Registered with Anchors, so removing the parent happens when this subscription's
            // anchors are disposed.
            Disposable.Create(() =>
                {
                    scopeCacheItems.Remove(Parent);
                })
                .AddTo(Anchors);
        }

        public TSource Parent { get; }
    }
}
