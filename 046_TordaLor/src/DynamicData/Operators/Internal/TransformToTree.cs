/*
 * Flattens a source change set and each item's child change sets into one keyed cache, which the
 * subscriber observes. Each source item becomes a TreeNode that adds the item to the shared cache
 * and mirrors its children's additions, updates and removals into that cache. One lock per
 * subscription serializes the source and every child stream. Disposing the subscription tears down
 * the nodes, the cache and its feed.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class TransformToTree
{
    /// <summary>
    /// Shared across all subscriptions so each gets a distinct lock name, such as "Source lock#1"
    /// for the first.
    /// </summary>
    private static long lockIdx;

    public IObservable<IChangeSet<TSource, TSourceKey>> TransformToTree2<TSource, TSourceKey>(IObservable<IChangeSet<TSource, TSourceKey>> source,
        Func<TSource, IObservable<IChangeSet<TSource, TSourceKey>>> childSelector, Func<TSource, TSourceKey> keySelector)
    {
        return Observable.Create<IChangeSet<TSource, TSourceKey>>(observer =>
        {
            var compositeDisposable = new CompositeDisposable();

            var namedLock = new NamedLock(FormattableString.Invariant($"Source lock#{Interlocked.Increment(ref lockIdx)}"));

            var stateCache = new SourceCache<TSource, TSourceKey>(keySelector).AddTo(compositeDisposable);

            // DisposeMany disposes a node when its source item is removed, which removes that item
            // from the cache and ends its child subscription.
            source
                .Synchronize(namedLock)
                .Transform(x => new TreeNode<TSource, TSourceKey>(namedLock, stateCache, x, childSelector))
                .DisposeMany()
                .Subscribe()
                .AddTo(compositeDisposable);

            // The subscriber sees only cache changes, never the raw source change sets.
            stateCache
                .Connect()
                .Subscribe(observer)
                .AddTo(compositeDisposable);

            return compositeDisposable;
        });
    }

    private sealed class TreeNode<TSource, TSourceKey> : DisposableReactiveObject
    {
        private readonly TSource parent;

        public TreeNode(NamedLock nameLock, SourceCache<TSource, TSourceKey> cache, TSource item,
            Func<TSource, IObservable<IChangeSet<TSource, TSourceKey>>> childSelector)
        {
            parent = item;

            cache.AddOrUpdate(item);

            Disposable.Create(() => cache.Remove(item)).AddTo(Anchors);

            // Children share the parent's key space, so a child whose key matches another item
            // overwrites that entry.
            childSelector(item)
                .Synchronize(nameLock)
                .OnItemRemoved(s => cache.Remove(s), true)
                .OnItemAdded(s => cache.AddOrUpdate(s))
                .OnItemUpdated((newSource, prevSource) => cache.AddOrUpdate(newSource))
                .Subscribe()
                .AddTo(Anchors);
        }

        public TSource Parent => parent;
    }
}
