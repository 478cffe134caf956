/*
 * Flattens a keyed stream of parent items, and each parent's own child change-set stream, into one
 * SourceCache that the subscriber watches. Each parent is wrapped in a subscription that copies
 * its children's adds, updates and removes into that cache. DisposeMany disposes a wrapper when
 * its parent is removed or replaced. One per-subscription lock serializes parent and child
 * notifications.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ChildCacheOperators
{
    /// <summary>
    /// Shared by every call; Interlocked gives each subscription a distinct lock name.
    /// </summary>
    private static long Sequence;
    
    public IObservable<IChangeSet<T, TKey>> MergeChildChangeSets<T, TKey>(
        IObservable<IChangeSet<T, TKey>> source,
        Func<T, IObservable<IChangeSet<T, TKey>>> extractInternalSource,
        Func<T, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<T, TKey>>(observer =>
        {
            var token = Interlocked.Increment(ref Sequence);
            var gate = new NamedLock($"[{nameof(ChildCacheOperators)} token: {token}]");
            var anchors = new CompositeDisposable();
            // Parents and children share this key selector, so a child whose key matches a
            // parent's overwrites that entry.
            var destination = new SourceCache<T, TKey>(keySelector).AddTo(anchors);

            source.Synchronize(gate)
                .Transform(item => new ParentItemSubscription<T, TKey>(gate, destination, item, extractInternalSource))
                .DisposeMany()
                .Subscribe()
                .AddTo(anchors);
            // Connected after the parent pipeline starts, so the observer first receives every
            // item already present as one initial change set.
            destination.Connect().Subscribe(observer).AddTo(anchors);
            return anchors;
        });
    }

    private sealed class ParentItemSubscription<T, TKey> : DisposableReactiveObject
    {
        public ParentItemSubscription(NamedLock gate, SourceCache<T, TKey> destination, T source, Func<T, IObservable<IChangeSet<T, TKey>>> extractInternalSource)
        {
            Parent = source;

            // The parent goes in before its children are subscribed, so children always arrive
            // after it.
            destination.AddOrUpdate(source);
            // With true, children are also removed when this subscription is disposed.
            extractInternalSource(Parent).Synchronize(gate)
                                            .OnItemRemoved(i => destination.Remove(i), true)
                                            .OnItemAdded(destination.AddOrUpdate)
                                            .OnItemUpdated((updatedItem, _) => destination.AddOrUpdate(updatedItem))
                                            .Subscribe()
                                            .AddTo(Anchors);
            // Removes the parent itself once the wrapper is disposed.
            Disposable.Create(() => destination.Remove(source)).AddTo(Anchors);
        }

        public T Parent { get; }
    }
}
