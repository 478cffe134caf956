/*
 * Flattens parent items and their direct children into one keyed cache that subscribers observe.
 * Each subscription builds its own SourceCache and lock and wraps every source item in a
 * ChildCacheScope. The scope adds the parent and mirrors its child stream into the cache.
 * Disposing a scope removes the parent from the cache and stops mirroring its children.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class CacheChildBinder
{
    /// <summary>
    /// Static, so it is shared by all subscriptions; the atomic increment gives each lock a
    /// different name, for example RecursiveTransform_1 and then RecursiveTransform_2.
    /// </summary>
    private static long idSeed;

    public IObservable<IChangeSet<TValue, TKey>> BindChildCaches<TValue, TKey>(
        IObservable<IChangeSet<TValue, TKey>> source,
        Func<TValue, IObservable<IChangeSet<TValue, TKey>>> extractChildren,
        Func<TValue, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TValue, TKey>>(RecursiveTransform);

        IDisposable RecursiveTransform(IObserver<IChangeSet<TValue, TKey>> observer)
        {
            var disposable = new CompositeDisposable();
            var cache = new SourceCache<TValue, TKey>(keySelector).AddTo(disposable);
            var lockName = $"RecursiveTransform_{Interlocked.Increment(ref idSeed)}";
            
            var @lock = new NamedLock(lockName);
            // DisposeMany disposes a scope when its source item is removed or replaced; the empty
            // Subscribe only keeps the pipeline running.
            source
                .Synchronize(@lock)
                .Transform(v => new ChildCacheScope<TValue, TKey>(@lock, cache, v, extractChildren))
                .DisposeMany()
                .Subscribe()
                .AddTo(disposable);

            cache.Connect()
                .Subscribe(observer)
                .AddTo(disposable);

            return disposable;
        }
    }

    private sealed class ChildCacheScope<TValue, TKey> : DisposableReactiveObject
    {
        private readonly TValue parent;

        public ChildCacheScope(
            NamedLock @lock,
            SourceCache<TValue, TKey> cache,
            TValue value,
            Func<TValue, IObservable<IChangeSet<TValue, TKey>>> extractChildren)
        {
            parent = value;
            
            cache.AddOrUpdate(parent);
            Anchors.Add(Disposable.Create(() => cache.Remove(parent)));
            // Child changes use the same lock as the source stream, so writes to the cache do not
            // interleave; children are written directly and are not expanded further.
            extractChildren(parent)
                .Synchronize(@lock)
                .OnItemRemoved(subItem => cache.Remove(subItem))
                .OnItemAdded(subItem => cache.AddOrUpdate(subItem))
                .OnItemUpdated((subItem, _) => cache.AddOrUpdate(subItem))
                .Subscribe()
                .AddTo(Anchors);
        }

        public TValue Parent => parent;
    }
}
