/*
 * Flattens a keyed stream of parents, plus the child change sets each parent yields, into one
 * SourceCache whose changes go to the subscriber. Each parent gets a node that puts the parent in
 * the cache and mirrors its children's adds, updates and removals. Disposing a node removes only
 * the parent's entry. One lock per subscription serialises the source and all child streams.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeMany
{
    /// <summary>
    /// Shared by all instances; Interlocked gives each subscription a distinct lock name, even when
    /// subscriptions start concurrently.
    /// </summary>
    private static long globalIdx;

    public IObservable<IChangeSet<TObject, TKey>> Run<TObject, TKey>(IObservable<IChangeSet<TObject, TKey>> source, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childrenSelector, Func<TObject, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(observer =>
        {
            var gate = new NamedLock($"{nameof(MergeMany)}_{Interlocked.Increment(ref globalIdx)}");
            var anchors = new CompositeDisposable();
            var results = new SourceCache<TObject, TKey>(keySelector)
                .AddTo(anchors);

            // DisposeMany disposes a node when its parent is removed or replaced, or when the
            // subscription ends.
            source
                .Synchronize(gate)
                .Transform(x => new ParentNode<TObject, TKey>(gate, results, x, childrenSelector))
                .DisposeMany()
                .Subscribe()
                .AddTo(anchors);

            results.Connect()
                .Subscribe(observer)
                .AddTo(anchors);

            return anchors;
        });
    }

    private sealed class ParentNode<TObject, TKey> : DisposableReactiveObject
    {
        public ParentNode(NamedLock namedLock, SourceCache<TObject, TKey> results, TObject parent, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childrenSelector)
        {
            Parent = parent;

            // The parent enters the cache before its children, so a child with the same key
            // overwrites it.
            results.AddOrUpdate(parent);

            childrenSelector
                .Invoke(parent)
                .Synchronize(namedLock)
                .OnItemRemoved(HandleChildRemoved)
                .OnItemAdded(HandleChildAdded)
                .OnItemUpdated(HandleChildUpdated)
                .Subscribe()
                .AddTo(Anchors);

            Disposable.Create(HandleParentRemoved).AddTo(Anchors);

            void HandleChildRemoved(TObject child) => results.Remove(child);

            void HandleChildAdded(TObject child) => results.AddOrUpdate(child);

            // The previous value is not needed because AddOrUpdate replaces the entry by key.
            void HandleChildUpdated(TObject current, TObject previous) => results.AddOrUpdate(current);

            void HandleParentRemoved() => results.Remove(parent);
        }

        public TObject Parent { get; }
    }
}
