/*
 * Merges a keyed change-set stream, and the child change sets each item produces, into one keyed
 * cache that the observer receives. Each source item is wrapped in an ItemSubscriber. The wrapper
 * adds its item to the cache and mirrors the adds, updates and removals of that item's children
 * into the same cache. One lock per subscription serializes the source stream and all child
 * streams.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using TordaLor.Scaffolding;
using TordaLor.Services;
using DynamicData;
using JetBrains.Annotations;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyOperator
{
    /// <summary>
    /// Incremented once per subscription so each lock gets a distinct name.
    /// </summary>
    private static long lockCounter;

    public IObservable<IChangeSet<TDestination, TKey>> MergeManyChangeSets<TDestination, TKey>(IObservable<IChangeSet<TDestination, TKey>> source, Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> childSelector, Func<TDestination, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TDestination, TKey>>(observer =>
        {
            var anchors = new CompositeDisposable();

            // Shared by the source and every child stream, so cache edits from different streams
            // never interleave.
            var itemLock = new NamedLock($"MergeManyChangeSets-{Interlocked.Increment(ref lockCounter)}");

            var cache = new SourceCache<TDestination, TKey>(keySelector).AddTo(anchors);

            Func<TDestination, ItemSubscriber<TDestination, TKey>> createItem = item => new ItemSubscriber<TDestination, TKey>(itemLock, cache, item, childSelector);

            // DisposeMany disposes a wrapper when its item is removed or replaced, which removes
            // its parent from the cache.
            source
                .Synchronize(itemLock)
                .Transform(createItem)
                .DisposeMany()
                .Subscribe()
                .AddTo(anchors);
            // Disposing anchors tears down the source subscription, the cache and this forwarding
            // together.
            cache.Connect().Subscribe(observer).AddTo(anchors);
            return anchors;
        });
    }
    
    private sealed class ItemSubscriber<TParent, TKey> 
        : DisposableReactiveObject
    {
        [NotNull]
        public TParent Parent => _parent;
        private readonly TParent _parent;

        public ItemSubscriber(
            NamedLock transformLock,
            SourceCache<TParent, TKey> cache,
            TParent parent,
            Func<TParent, IObservable<IChangeSet<TParent, TKey>>> parentSubscriptionFactory)
        {
            _parent = parent;
            cache.AddOrUpdate(_parent);
            
            var subscription = parentSubscriptionFactory(_parent)
                .Synchronize(transformLock)
                .OnItemRemoved(_ => cache.Remove(_), true)
                .OnItemAdded(_ => cache.AddOrUpdate(_))
                .OnItemUpdated((item, _) => cache.AddOrUpdate(item))
                .Subscribe()
                .AddTo(Anchors);
            
            // Parents and children share one cache keyed by keySelector, so any entry with this
            // parent's key is removed when the wrapper is disposed.
            Disposable.Create(() => cache.Remove(_parent)).AddTo(Anchors);
        }
    }
}
