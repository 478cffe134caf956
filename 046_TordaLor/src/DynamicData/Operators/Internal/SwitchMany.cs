/*
 * Merges a keyed source stream and each source item's child stream into one cache, and streams
 * that cache's changes to the subscriber. Each subscription gets its own lock and cache, and the
 * lock guards every write to the cache. Every source item becomes a CachedItemSubscription, which
 * adds the item, mirrors its children's changes into the cache, and removes the item when it is
 * disposed.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal
{
    internal sealed class SwitchMany
    {
        /// <summary>
        /// Counter shared by every instance, so each subscription gets a differently numbered lock
        /// name.
        /// </summary>
        private static long cachesCount;

        public IObservable<IChangeSet<TObject, TKey>> SwitchMany2<TObject, TKey>(
            IObservable<IChangeSet<TObject, TKey>> source,
            Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childrenSelector,
            Func<TObject, TKey> keySelector)
        {
            return Observable.Create<IChangeSet<TObject, TKey>>(
                observer =>
                {
                    var namedLock = new NamedLock($"Cache hierarchical #{Interlocked.Increment(ref cachesCount)}");

                    var disposable = new CompositeDisposable();
                    
                    var cache = new SourceCache<TObject, TKey>(keySelector).AddTo(disposable);

                    // DisposeMany disposes an item's subscription when that item leaves the
                    // source, which drops it and stops its child stream.
                    source.Synchronize(namedLock)
                          .Transform(CreateItemSubscription)
                          .DisposeMany()
                          .Subscribe()
                          .AddTo(disposable);

                    // Connect comes after the source subscription, so items the source delivered
                    // on subscribing are already in the cache's first changeset.
                    cache.Connect()
                         .Subscribe(observer)
                         .AddTo(disposable);

                    return disposable;

                    CachedItemSubscription<TObject, TKey> CreateItemSubscription(TObject val)
                    {
                        return new CachedItemSubscription<TObject, TKey>(namedLock, cache, val, childrenSelector);
                    }
                });
        }

        private sealed class CachedItemSubscription<TObject, TKey> : DisposableReactiveObject
        {
            public CachedItemSubscription(NamedLock namedLock, SourceCache<TObject, TKey> parentCache, TObject parent, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childrenSelectorFactory)
            {
                Parent = parent;

                parentCache.AddOrUpdate(parent);

                // Child changes are applied only to the shared cache, so children of children are
                // not followed.
                childrenSelectorFactory(parent)
                    .Synchronize(namedLock)
                    .OnItemRemoved(parentCache.Remove)
                    .OnItemAdded(parentCache.AddOrUpdate)
                    .OnItemUpdated((item, _) => parentCache.AddOrUpdate(item))
                    .Subscribe()
                    .AddTo(Anchors);

                // Registered last, so disposing Anchors removes the parent from the cache.
                Disposable.Create(() => parentCache.Remove(parent)).AddTo(Anchors);
            }

            public TObject Parent { get; }
        }
    }
}
