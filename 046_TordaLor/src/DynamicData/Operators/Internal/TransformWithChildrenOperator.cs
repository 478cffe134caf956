/*
 * Flattens a keyed stream of parent items into one cache holding each parent and the items of the
 * child stream it provides. Each source item is wrapped in a subscriber that adds the parent,
 * mirrors its child changes and removes the parent when disposed, which DisposeMany does as items
 * leave the source. One lock per subscription serializes source and child updates, and observers
 * receive the cache's changes.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using DynamicData;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class TransformWithChildrenOperator
{
    /// <summary>
    /// Shared across instances and incremented atomically, so each subscription's lock name is
    /// unique.
    /// </summary>
    private static long globalIdx;

    public IObservable<IChangeSet<TSource, TKey>> Run<TSource, TKey>(
        IObservable<IChangeSet<TSource, TKey>> source,
        Func<TSource,IObservable<IChangeSet<TSource,TKey>>> childChangeSetProvider,
        Func<TSource, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TSource, TKey>>(innerObserver =>
        {
            var disposables = new CompositeDisposable();
            
            var recalculateNamedLock = new NamedLock($"Transform with children/{Interlocked.Increment(ref globalIdx)}");
            // Parents and children share one key space: a child whose key equals a parent's
            // overwrites that entry, and removing the child deletes it.
            var itemsCache = new SourceCache<TSource, TKey>(keySelector).AddTo(disposables);

            source
                .Synchronize(recalculateNamedLock)
                .Transform(x => new SafeSubscriber<TSource, TKey>(recalculateNamedLock, itemsCache, x, childChangeSetProvider))
                .DisposeMany()
                .Subscribe()
                .AddTo(disposables);
                
            itemsCache
                .Connect()
                .Subscribe(innerObserver)
                .AddTo(disposables);
                    
            return disposables;
        });
    }

    private sealed class SafeSubscriber<TSource, TKey> : DisposableReactiveObject
    {
        private readonly TSource parent;

        public SafeSubscriber(NamedLock recalculateNamedLock, SourceCache<TSource, TKey> itemsCache, TSource parent, Func<TSource,IObservable<IChangeSet<TSource,TKey>>> childChangeSetProvider)
        {
            this.parent = parent;
            // The parent is added first, so it appears even when its child stream never emits.
            itemsCache.AddOrUpdate(parent);

            childChangeSetProvider(parent)
                .Synchronize(recalculateNamedLock)
                .OnItemRemoved(x => itemsCache.Remove(x))
                .OnItemAdded(x => itemsCache.AddOrUpdate(x))
                .OnItemUpdated((item, _) => itemsCache.AddOrUpdate(item))
                .Subscribe()
                .AddTo(Anchors);

            Disposable
                .Create(() => itemsCache.Remove(parent))
                .AddTo(Anchors);
        }

        public TSource Parent => parent;
    }
}
