/*
 * Flattens a keyed change stream into one cache: each source item is added together with the items
 * of the child stream that a factory builds for it. A shared lock serializes the source and every
 * child stream into the same SourceCache. Subscribers receive that cache's changes, and disposing
 * the subscription ends everything.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class NestedCacheOperator
{
    /// <summary>
    /// Shared across all subscriptions; Interlocked gives each subscription its own lock name.
    /// </summary>
    private static long nextIndex;

    public IObservable<IChangeSet<TObject, TKey>> CreateNestedCache<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> optionsFactory,
        Func<TObject, TKey> keySelector)
        where TKey : notnull
        where TObject : notnull
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(
            observer =>
            {
                // One lock per subscription, so cache edits from the source and from any child
                // stream never interleave.
                var sync = new NamedLock($"Editable{Interlocked.Increment(ref nextIndex)}");
                var anchor = new CompositeDisposable();
                var cache = new SourceCache<TObject, TKey>(keySelector).AddTo(anchor);

                // DisposeMany disposes a wrapper once its parent leaves the source, which ends
                // that child stream.
                source
                    .Synchronize(sync)
                    .Transform(x => new NestedCacheItem<TObject, TKey>(sync, cache, x, optionsFactory))
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(anchor);

                // Subscribed after the source, so current cache contents arrive as the first
                // change set.
                cache
                    .Connect()
                    .Subscribe(observer)
                    .AddTo(anchor);

                return anchor;
            });
    }

    private sealed class NestedCacheItem<TParent, TKey> : DisposableReactiveObject
    {
        public NestedCacheItem(
            NamedLock sync,
            SourceCache<TParent, TKey> cache,
            TParent parent,
            Func<TParent, IObservable<IChangeSet<TParent, TKey>>> optionsFactory)
        {
            Parent = parent;

            cache.AddOrUpdate(parent);

            optionsFactory(parent)
                .Synchronize(sync)
                .OnItemRemoved(x => cache.Remove(x))
                .OnItemAdded(x => cache.AddOrUpdate(x))
                .OnItemUpdated((@new, original) => cache.AddOrUpdate(@new))
                .Subscribe()
                .AddTo(Anchors);

            // Runs on disposal, removing only the parent's key; child items stay unless their
            // stream removed them.
            Disposable.Create(() => cache.Remove(parent)).AddTo(Anchors);
        }
        
        public TParent Parent { get; }
    }
}
