/*
 * Flattens a stream of parent items and the change sets each parent yields into one keyed cache
 * that subscribers watch. Each source item becomes a MergeManyItem, which puts the parent in the
 * cache and mirrors its child adds, updates and removals into it. The source and every child
 * stream share one lock, so cache writes are serialized. Parents and children share one key space,
 * so a child whose key matches another entry overwrites it.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using Microsoft.Extensions.Logging;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyOperator
{
    /// <summary>
    /// Shared by all subscriptions; each increment gives one subscription its own lock name.
    /// </summary>
    private static long lockCounter;

    public IObservable<IChangeSet<TModel, TKey>> MergeMany<TModel, TKey>(IObservable<IChangeSet<TModel, TKey>> source, Func<TModel, IObservable<IChangeSet<TModel, TKey>>> changeSetSelector, Func<TModel, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TModel, TKey>>(delegate(IObserver<IChangeSet<TModel, TKey>> observer)
        {
            var anchors2 = new CompositeDisposable();
            // Each subscription gets a separate lock, for example MergeMany#1 and then
            // MergeMany#2.
            var namedLock = new NamedLock($"MergeMany#{Interlocked.Increment(ref lockCounter)}");
            SourceCache<TModel, TKey> sourceCache = new SourceCache<TModel, TKey>(keySelector).AddTo(anchors2);
            // DisposeMany disposes an item when the source removes or replaces it, which removes
            // its entries from the cache.
            source.Synchronize(namedLock).Transform((TModel model) => new MergeManyItem<TModel, TKey>(namedLock, sourceCache, model, changeSetSelector), (IObservable<Func<TModel, bool>>)null).DisposeMany()
                .Subscribe()
                .AddTo(anchors2);
            // Items added above are already cached, so the subscriber receives them in the first
            // change set.
            sourceCache.Connect().Subscribe(observer).AddTo(anchors2);
            // Disposing this ends the source subscription and the cache together.
            return anchors2;
        });
    }

    /// <summary>
    /// Links one parent's lifetime to the entries it contributes to the shared cache.
    /// </summary>
    private sealed class MergeManyItem<TModel, TKey> : DisposableReactiveObject
    {
        private readonly TModel model;

        public TModel Parent => model;

        public MergeManyItem(NamedLock locker, SourceCache<TModel, TKey> cache, TModel model, Func<TModel, IObservable<IChangeSet<TModel, TKey>>> factory)
        {
            this.model = model;
            // The parent is cached before its children are subscribed.
            cache.AddOrUpdate(model);
            // Uses the same lock as the source stream, so child and parent writes never run
            // concurrently.
            factory(model).Synchronize(locker).OnItemRemoved(delegate(TModel x)
            {
                cache.Remove(x);
            }).OnItemAdded(delegate(TModel x)
            {
                cache.AddOrUpdate(x);
            })
                .OnItemUpdated(delegate(TModel y, TModel x)
                {
                    cache.AddOrUpdate(y);
                })
                .Subscribe()
                .AddTo(Anchors);
            // On disposal the child subscription ends first, and OnItemRemoved then removes the
            // children it added; the parent is removed after them.
            Disposable.Create(delegate
            {
                cache.Remove(model);
            }).AddTo(Anchors);
        }
    }
}
