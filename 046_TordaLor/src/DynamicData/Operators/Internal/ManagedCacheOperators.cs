/*
 * Merges a keyed changeset stream with the child changesets each item's selector yields into one
 * cache, separately for each subscriber. Every subscription gets its own lock, cache and source
 * subscription, all held by one CompositeDisposable. An item enters the cache with its children
 * and leaves when the source drops it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ManagedCacheOperators
{
    /// <summary>
    /// Static and bumped with Interlocked, so each subscription's lock gets a distinct name.
    /// </summary>
    private static long currentDataKey;
        
    public IObservable<IChangeSet<TObject, TKey>> CreateItemLifetimeStream<TObject, TKey>(IObservable<IChangeSet<TObject, TKey>> source, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> observableSelector, Func<TObject, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(observer => WrapChangeSet(observer, source, observableSelector, keySelector));
    }
        
    [SuppressMessage("ReSharper", "AccessToDisposedClosure")]
    [SuppressMessage("ReSharper", "AccessToModifiedClosure")]
    private IDisposable WrapChangeSet<TObject, TKey>(
        IObserver<IChangeSet<TObject, TKey>> observer,
        IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> observableSelector,
        Func<TObject, TKey> keySelector)
    {
        var disposable = new CompositeDisposable();
            
        // One lock serializes the source and every child stream, so cache writes from different
        // streams never interleave.
        var dataLock = new NamedLock($"WrapChangeSet-ObservableCacheEx-{Interlocked.Increment(ref currentDataKey)}");
        var wrapCache = new SourceCache<TObject, TKey>(keySelector).AddTo(disposable);
        // Each source item becomes a scope. DisposeMany disposes a scope when its item is removed
        // or the subscription ends, which ends the child subscription and removes the parent.
        source.Synchronize(dataLock)
            .Transform(x => new ItemSubscriptionScope<TObject, TKey>(dataLock, wrapCache, x, observableSelector), forceTransform: (IObservable<Func<TObject, bool>>)null)
            .DisposeMany()
            .Subscribe()
            .AddTo(disposable);

        // Subscribers see only the merged cache, never the raw source.
        wrapCache.Connect()
            .Subscribe(observer)
            .AddTo(disposable);

        return disposable;
    }

    private sealed class ItemSubscriptionScope<TObject, TKey> : DisposableReactiveObject
    {
        public ItemSubscriptionScope(NamedLock parentLock, SourceCache<TObject, TKey> cache, TObject parent, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> selector)
        {
            Parent = parent;

			// Parents and children share one key space, so a child with a parent's key replaces
			// that entry.
			cache.AddOrUpdate(parent);
				
			selector(Parent).Synchronize(parentLock).OnItemRemoved(item => cache.Remove(item), true).OnItemAdded(item => cache.AddOrUpdate(item)).OnItemUpdated((current, previous) => cache.AddOrUpdate(current)).Subscribe().AddTo(Anchors);
			// Ties the parent's time in the cache to this scope's lifetime.
			Disposable.Create(() => cache.Remove(parent)).AddTo(Anchors);
        }

        public TObject Parent { get; }
    }
}
