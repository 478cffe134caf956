/*
 * Merges a keyed change stream with the items that each source item's own child stream yields, all
 * into one cache. Each source item gets a scope that adds it to the cache and mirrors its child
 * stream's changes there. When the scope is disposed, it removes the parent and its children.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ItemOperators
{
    /// <summary>
    /// Shared counter, so each subscription gets a lock with a distinct name.
    /// </summary>
    private static long collectionId;
    
    public IObservable<IChangeSet<TSource, TSourceKey>> ExpireAfterOrRemoveWhen<TSource, TSourceKey>(IObservable<IChangeSet<TSource, TSourceKey>> source, Func<TSource, IObservable<IChangeSet<TSource, TSourceKey>>> lifetimeFactory, Func<TSource, TSourceKey> keySelector)
    {
        return Observable.Create<IChangeSet<TSource, TSourceKey>>(observer =>
        {
            var d = new CompositeDisposable();
            // Outer and child streams lock on this, so cache writes never interleave.
            var namedLock = new NamedLock($"{nameof(ItemOperators)}_{Interlocked.Increment(ref collectionId)}");
            var sourceCache = new SourceCache<TSource, TSourceKey>(keySelector).AddTo(d);
            // DisposeMany disposes a scope when its item is removed or replaced, or on
            // unsubscribe.
            source
                .Synchronize(namedLock)
                .Transform(parent => new ItemLifetimeScope<TSource, TSourceKey>(namedLock, sourceCache, parent, lifetimeFactory))
                .DisposeMany()
                .Subscribe().AddTo(d);

            // Subscribers see only the cache's changes.
            sourceCache
                .Connect()
                .Subscribe(observer)
                .AddTo(d);

            return d;
        });
    }
    
    private  sealed class ItemLifetimeScope<TSource, TSourceKey> : DisposableReactiveObject
    {
        private readonly TSource parent;

        public ItemLifetimeScope(NamedLock namedLock, SourceCache<TSource, TSourceKey> cache, TSource item, Func<TSource, IObservable<IChangeSet<TSource, TSourceKey>>> observableSelector)
        {
            this.parent = item;
            cache.AddOrUpdate(item);
            
            Disposable.Create(() => cache.Remove(item)).AddTo(Anchors);
            
            // Children are keyed by keySelector too, so a child sharing a key overwrites that
            // entry.
            observableSelector(item)
                .Synchronize(namedLock)
                .OnItemRemoved(removed => cache.Remove(removed), invokeOnUnsubscribe: true)
                .OnItemAdded(added => cache.AddOrUpdate(added))
                .OnItemUpdated((current, previous) => cache.AddOrUpdate(current))
                .Subscribe().AddTo(Anchors);
        }

        public TSource Parent => parent;
    }
}
