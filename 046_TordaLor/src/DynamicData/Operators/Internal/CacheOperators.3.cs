/*
 * Flattens a keyed change stream: each source item and each item its selector emits go into one
 * SourceCache keyed by childKeySelector, whose changes flow to the subscriber. Transform wraps
 * each source item in an ItemLifetime, and DisposeMany disposes it when the item leaves, which
 * removes the parent and ends its child subscription. The source stream and the child streams
 * synchronize on one lock per subscription.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using TordaLor.Services;
using PropertyBinder;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class CacheOperators
{
    private static long _selectSubTreeOperatorLockId = 0;

    [NotNull]
    public IObservable<IChangeSet<T, TKey>> SwitchOnItemChanges<T, TKey>([NotNull] IObservable<IChangeSet<T, TKey>> source,
        [NotNull] Func<T, IObservable<IChangeSet<T, TKey>>> selector,
        [NotNull] Func<T, TKey> childKeySelector)
    {
        return Observable.Create<IChangeSet<T, TKey>>(observer =>
        {
            var anchors = new CompositeDisposable();

            // The atomic counter gives each subscription a distinct lock name; for example, the
            // third subscription uses selectSubTreeOpLock:#3.
            var lockNamer = Interlocked.Increment(ref _selectSubTreeOperatorLockId);
            var groupNamedLock = new NamedLock($"selectSubTreeOpLock:#{lockNamer}");
            var childSubscriptionsSource = new SourceCache<T, TKey>(childKeySelector).AddTo(anchors);
            {
                // The cache is connected before the source is subscribed, so the observer sees the
                // adds made by the first ItemLifetimes.
                childSubscriptionsSource
                    .Connect()
                    .Subscribe(observer)
                    .AddTo(anchors);
            }

            source
                .Synchronize(groupNamedLock)
                .Transform(x => new ItemLifetime<T, TKey>(groupNamedLock, childSubscriptionsSource, x, selector))
                .DisposeMany()
                .Subscribe()
                .AddTo(anchors);

            return anchors;
        });
    }

    private sealed class ItemLifetime<T, TKey> : DisposableReactiveObject
    {
        public ItemLifetime(NamedLock groupNamedLock, SourceCache<T, TKey> childSubscriptionsSource, T parent, Func<T, IObservable<IChangeSet<T, TKey>>> selector)
        {
            Parent = parent;

            selector(parent)
                .Synchronize(groupNamedLock)
                .OnItemRemoved(x => childSubscriptionsSource.Remove(x))
                .OnItemAdded(x => childSubscriptionsSource.AddOrUpdate(x))
                .OnItemUpdated((newItem, oldItem) => childSubscriptionsSource.AddOrUpdate(newItem))
                .Subscribe()
                .AddTo(Anchors);
            // Parent and children share one cache, so when a child's key equals the parent's, the
            // later AddOrUpdate wins.
            childSubscriptionsSource.AddOrUpdate(parent);
            // Removal is tied to Anchors, so when DisposeMany disposes this lifetime, the parent
            // is taken out of the cache.
            Disposable.Create(() => childSubscriptionsSource.Remove(parent)).AddTo(Anchors);
        }

        public T Parent { get; }
    }
}
