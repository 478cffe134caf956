/*
 * Merges a keyed change stream with the child streams that each of its items selects, all into one
 * SourceCache whose changes go to the subscriber. Each subscription gets its own lock, which
 * serializes the source stream and every child stream so cache edits don't interleave. Each source
 * item gets an ItemScope: it adds the parent, mirrors its children into the cache and removes both
 * when disposed.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;
using DynamicData;
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyOperator
{
    private static long DiscontinueId = 0L;

    [NotNull]
    public IObservable<IChangeSet<TSource, TKey>> MergeMany<TSource, TKey>(
        [NotNull] IObservable<IChangeSet<TSource, TKey>> source,
        [NotNull] Func<TSource, IObservable<IChangeSet<TSource, TKey>>> observableSelector,
        [NotNull] Func<TSource, TKey> keySelector)
    {
        return System.Reactive.Linq.Observable.Create(
            (IObserver<IChangeSet<TSource, TKey>> observer) =>
            {
                // Interlocked.Increment gives every subscription a distinct lock name, even when
                // subscriptions happen concurrently.
                var sourceLock = new NamedLock($"{StringResolver.Resolve(12851)}{Interlocked.Increment(ref DiscontinueId)}");
                var compositeDisposable = new CompositeDisposable();
                // Entries are keyed by keySelector. If a child shares a key with a parent,
                // AddOrUpdate overwrites that entry, and a later removal drops it.
                var destination = new SourceCache<TSource, TKey>(keySelector).AddTo(compositeDisposable);
                // The empty Subscribe exists only for its side effects. DisposeMany disposes a
                // scope when its item is removed or replaced, or when the subscription ends.
                source.Synchronize(sourceLock)
                    .Transform(x => new ItemScope<TSource, TKey>(sourceLock, destination, x, observableSelector))
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(compositeDisposable);
                destination.Connect().Subscribe(observer).AddTo(compositeDisposable);
                return compositeDisposable;
            });
    }

    private sealed class ItemScope<TSource, TKey> : DisposableReactiveObject
    {
        private readonly TSource parent;

        public ItemScope(
            NamedLock sourceLock,
            SourceCache<TSource, TKey> destination,
            TSource parentItem,
            Func<TSource, IObservable<IChangeSet<TSource, TKey>>> observableSelector)
        {
            parent = parentItem;
            // The parent enters the cache before its child stream is subscribed.
            destination.AddOrUpdate(parentItem);
            observableSelector(parentItem)
                .Synchronize(sourceLock)
                .OnItemRemoved(
                    item =>
                    {
                        // With invokeOnUnsubscribe set, disposing the scope also removes every
                        // child still present.
                        destination.Remove(item);
                    },
                    invokeOnUnsubscribe: true)
                .OnItemAdded(item => destination.AddOrUpdate(item))
                .OnItemUpdated((current, prev) => destination.AddOrUpdate(current))
                .Subscribe()
                .AddTo(Anchors);
            Disposable.Create(() =>
            {
                destination.Remove(parentItem);
            }).AddTo(Anchors);
        }

        public TSource Parent => parent;
    }
}
