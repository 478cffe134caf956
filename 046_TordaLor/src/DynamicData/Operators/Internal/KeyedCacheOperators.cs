/*
 * Flattens a keyed change set into one SourceCache that subscribers observe, together with a child
 * change set built for each of its items by a callback. Each source item gets a link object. The
 * link adds the item to the cache and mirrors its child additions, updates and removals there. The
 * source stream and every child stream synchronize on one lock per subscription, so their cache
 * writes never interleave.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class KeyedCacheOperators
{
    
    private static long CounterValue;

    public IObservable<IChangeSet<TDest, TSource>> CreateKeyedCache<TDest, TSource>(
        IObservable<IChangeSet<TDest, TSource>> source,
        Func<TDest, IObservable<IChangeSet<TDest, TSource>>> adaptChangeSet,
        Func<TDest, TSource> adaptItem)
    {
        return Observable.Create<IChangeSet<TDest, TSource>>(
            observer =>
            {
                var anchors = new CompositeDisposable();
                var cache = new SourceCache<TDest, TSource>(adaptItem).AddTo(anchors);

                // Interlocked increment gives each subscription its own lock name, even when
                // subscriptions happen concurrently.
                var namedLock = new NamedLock($"CacheLock-{Interlocked.Increment(ref CounterValue)}");
                source
                    .Synchronize(namedLock)
                    .Transform(
                        item =>
                        {
                            // DisposeMany disposes a link when its source item is removed or
                            // replaced, which takes that item and its children out of the cache.
                            return new KeyedItemLink<TDest, TSource>(namedLock, cache, item, adaptChangeSet);
                        })
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(anchors);
                cache
                    .Connect()
                    .Subscribe(observer)
                    .AddTo(anchors);
                // Disposing the composite ends both subscriptions and disposes the cache.
                return anchors;
            }
        );
    }

    private sealed class KeyedItemLink<TDest, TSource> : DisposableReactiveObject
    {
        private readonly TDest parent;

        public KeyedItemLink(NamedLock mainCacheLock, SourceCache<TDest, TSource> cache, TDest item, Func<TDest, IObservable<IChangeSet<TDest, TSource>>> adaptChangeSet)
        {
            parent = item;
            cache.AddOrUpdate(parent);

            // Passing true to OnItemRemoved also removes any children still present when the link
            // is disposed.
            adaptChangeSet
                .Invoke(parent)
                .Synchronize(mainCacheLock)
                .OnItemRemoved(x => cache.Remove(x), true)
                .OnItemAdded(x => cache.AddOrUpdate(x))
                .OnItemUpdated((current, previous) => cache.AddOrUpdate(current))
                .Subscribe()
                .AddTo(Anchors);
            Disposable
                .Create(() => cache.Remove(item))
                .AddTo(Anchors);
        }

        public TDest Parent => parent;
    }
}
