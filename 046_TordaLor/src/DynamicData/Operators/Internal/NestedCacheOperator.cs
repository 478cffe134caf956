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
    private static long suffix;

    /// <summary>
    /// Merges each object of the source and the objects produced for it by the factory method into a single cache.
    /// Objects produced for a source object are removed when that object leaves the source.
    /// </summary>
    /// <typeparam name="TObject">The type of the object.</typeparam>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <param name="source">The source.</param>
    /// <param name="factoryMethod">The factory method.</param>
    /// <param name="idSelector">The key</param>
    public IObservable<IChangeSet<TObject, TKey>> MergeChildCaches<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> source, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> factoryMethod,
        Func<TObject, TKey> idSelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(
            observer =>
            {
                var anchors = new CompositeDisposable();
                var cache = new SourceCache<TObject, TKey>(idSelector).AddTo(anchors);
                
                // Every subscription gets its own lock name from a shared counter, so two merged
                // caches never contend on one lock.
                var namedLock = new NamedLock($"ChildCache_{Interlocked.Increment(ref suffix)}");
                // The source and every child stream synchronize on the same lock, so parent and
                // child changes never write to the cache at once.
                source
                    .Synchronize(namedLock)
                    .Transform(x => new ChildCacheItem<TObject, TKey>(namedLock, cache, x, factoryMethod))
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(anchors);
                cache.Connect().Subscribe(observer).AddTo(anchors);
                return anchors;
            });
    }

    #region Nested classes

    private sealed class ChildCacheItem<TObject, TKey> : DisposableReactiveObject
    {
        public ChildCacheItem(NamedLock namedLock, SourceCache<TObject, TKey> childCache, TObject keyValue, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childFactory)
        {
            Parent = keyValue;
            // The parent is added before its child stream is subscribed.
            childCache.AddOrUpdate(Parent);
            childFactory(Parent)
                .Synchronize(namedLock)
                .OnItemRemoved(x => childCache.Remove(x), true)
                .OnItemAdded(x => childCache.AddOrUpdate(x))
                .OnItemUpdated((current, previous) => childCache.AddOrUpdate(current))
                .Subscribe()
                .AddTo(Anchors);
            // Disposing this item removes the parent from the cache, so a parent leaving the
            // source takes its entry with it. Anchors are disposed in reverse order of addition,
            // so this removal runs before the child subscription is dropped.
            Disposable.Create(() => childCache.Remove(Parent)).AddTo(Anchors);
        }

        public TObject Parent { get; }
    }

    #endregion
}
