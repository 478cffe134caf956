/*
 * Merges a stream of parent items and each parent's own child change sets into one keyed cache,
 * which the subscriber observes. Each parent becomes an ItemSubscription that adds the parent to
 * the shared cache and mirrors its children's adds, updates and removals into it. Source and child
 * streams synchronize on one lock per subscription, so cache writes never interleave.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;
using Unity;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ChildChangeSetOperator
{
    /// <summary>
    /// Shared by all instances and incremented atomically, so each subscription's lock gets a
    /// distinct name.
    /// </summary>
    private static long counter = 0;
        
    public IObservable<IChangeSet<TValue, TKey>> MergeChildChangeSets<TValue, TKey>(
        IObservable<IChangeSet<TValue, TKey>> source, 
        Func<TValue, IObservable<IChangeSet<TValue, TKey>>> resultCacheCached,
        Func<TValue, TKey> keySelector)
        => Observable.Create<IChangeSet<TValue, TKey>>(o =>
        {
            var lockStrategy = new NamedLock($"{StringResources.GetString(99)}{Interlocked.Increment(ref counter)}");
            var anchors = new CompositeDisposable();

            var cache = new SourceCache<TValue, TKey>(keySelector).AddTo(anchors);
            // DisposeMany disposes a wrapper when its parent is removed or the pipeline ends,
            // which takes the parent and its children out of the cache.
            source
                .Synchronize(lockStrategy)
                .Transform(x => new ItemSubscription<TValue, TKey>(lockStrategy, cache, x, resultCacheCached))
                .DisposeMany()
                .Subscribe()
                .AddTo(anchors);
            cache.Connect()
                .Subscribe(o)
                .AddTo(anchors);
            
            return anchors;
        });

    private sealed class ItemSubscription<TValue, TKey> : DisposableReactiveObject
    {
        public ItemSubscription(NamedLock lockStrategy, SourceCache<TValue, TKey> cache, TValue parent, Func<TValue, IObservable<IChangeSet<TValue, TKey>>> resultCacheCached)
        {
            Parent = parent;
            cache.AddOrUpdate(parent);

            // With invokeOnUnsubscribe set, children still present are removed from the cache when
            // the wrapper is disposed.
            resultCacheCached(parent)
                .Synchronize(lockStrategy)
                .OnItemRemoved(x => cache.Remove(x), invokeOnUnsubscribe: true)
                .OnItemAdded(x => cache.AddOrUpdate(x))
                .OnItemUpdated((next, prev) => cache.AddOrUpdate(next))
                .Subscribe()
                .AddTo(Anchors);
            Disposable.Create(() => cache.Remove(parent)).AddTo(Anchors);
        }
        
        public TValue Parent { get; }
    }
}
