/*
 * Merges a stream of parent change sets with a child change-set stream built for each parent,
 * feeding both into one shared keyed cache whose Connect stream goes to the subscriber. Each
 * parent is wrapped in an ItemSubscription that adds the parent and mirrors its children's
 * additions, updates and removals into that cache. The parent stream and every child stream
 * synchronize on one lock per subscription, so cache edits are serialized.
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
using PropertyBinder;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyOperator
{
    /// <summary>
    /// Shared by all subscriptions; the interlocked increment gives each one a distinct lock name.
    /// </summary>
    private static long lockCounter;

    public IObservable<IChangeSet<TObject, TKey>> MergeChangeSets<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> itemFactory,
        Func<TObject, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(observer =>
        {
            var itemLock = new NamedLock($"{StringLookup.GetString(24016)}{Interlocked.Increment(ref lockCounter)}");
            var anchors = new CompositeDisposable();
            // Parents and children share this cache and its key, so a child whose key matches a
            // parent's replaces that entry.
            var itemCache = new SourceCache<TObject, TKey>(keySelector).AddTo(anchors);

            // DisposeMany disposes an ItemSubscription when its parent is removed or replaced,
            // which ends its child stream and removes the parent key.
            source
                .Synchronize(itemLock)
                .Transform(x => new ItemSubscription<TObject, TKey>(itemLock, itemCache, x, itemFactory))
                .DisposeMany()
                .Subscribe()
                .AddTo(anchors);

            // Connected after the source subscription, so the observer's first change set carries
            // whatever the parents and children already added.
            itemCache.Connect().Subscribe(observer).AddTo(anchors);
            return anchors;
        });
    }

    private sealed class ItemSubscription<TObject, TKey> : DisposableReactiveObject
    {
        public ItemSubscription(
            NamedLock itemLock,
            SourceCache<TObject, TKey> itemCache,
            TObject parent,
            Func<TObject, IObservable<IChangeSet<TObject, TKey>>> itemFactory)
        {
            Parent = parent;

            itemCache.AddOrUpdate(parent);

            itemFactory(parent)
                .Synchronize(itemLock)
                .OnItemRemoved(x => itemCache.Remove(x), true)
                .OnItemAdded(x => itemCache.AddOrUpdate(x))
                .OnItemUpdated((current, previous) => itemCache.AddOrUpdate(current))
                .Subscribe()
                .AddTo(Anchors);

            // Added after the child subscription, so on disposal the child stream ends before the
            // parent is removed.
            Disposable.Create(() => itemCache.Remove(parent)).AddTo(Anchors);
        }

        public TObject Parent { get; }
    }
}
