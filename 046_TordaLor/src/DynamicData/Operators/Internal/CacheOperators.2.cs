/*
 * Merges a keyed change stream with the child change streams of its items into one cache that the
 * subscriber watches. ManageItemLifetimes gives each source item a ManagedItemSubscription, which
 * adds the item to a shared SourceCache and copies its child stream's adds, updates and removes
 * into that same cache. DisposeMany disposes a subscription when its item leaves the source, which
 * drops the parent and stops its child feed. One lock gates the source and every child stream, so
 * their cache writes never interleave.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class CacheOperators
{
    private static long lockId;
        
    public IObservable<IChangeSet<TObject, TKey>> ManageItemLifetimes<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> objectSelector,
        Func<TObject, TKey> keySelector)
        => Observable.Create<IChangeSet<TObject, TKey>>(
            observer =>
            {
                // The counter gives each subscription its own lock name, e.g. after four calls the
                // next name ends in 5.
                var opLock = new NamedLock($"{nameof(ManageItemLifetimes)} {nameof(NamedLock)} {Interlocked.Increment(ref lockId)}");
                var squashed = new CompositeDisposable();
                var cache = new SourceCache<TObject, TKey>(keySelector).AddTo(squashed);
                source
                    .Synchronize(opLock)
                    .Transform(obj => new ManagedItemSubscription<TObject, TKey>(opLock, cache, obj, objectSelector))
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(squashed);
                // Connect first replays what the cache already holds, so items added while the
                // source was being wired still reach the observer.
                cache.Connect().Subscribe(observer).AddTo(squashed);
                return squashed;
            });

    private sealed class ManagedItemSubscription<TObject, TKey> : DisposableReactiveObject
    {
        public ManagedItemSubscription(
            NamedLock aSynchronize,
            SourceCache<TObject, TKey> aCache,
            TObject parent,
            Func<TObject, IObservable<IChangeSet<TObject, TKey>>> objectSelector)
        {
            Parent = parent;
            aCache.AddOrUpdate(parent);
            objectSelector(parent)
                .Synchronize(aSynchronize)
                .OnItemRemoved(x => aCache.Remove(x), true)
                .OnItemAdded(x => aCache.AddOrUpdate(x))
                .OnItemUpdated((newItem, oldItem) => aCache.AddOrUpdate(newItem))
                .Subscribe()
                .AddTo(Anchors);
            // Runs on disposal, taking the parent's key out of the cache.
            Disposable.Create(() => aCache.Remove(parent)).AddTo(Anchors);
        }
            
        public TObject Parent { get; }
    } 
}
