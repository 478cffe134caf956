/*
 * Merges each parent item of a keyed change stream with the items its child selector yields into
 * one cache, all under the same key selector, and streams that cache to the subscriber. Each
 * subscription gets its own lock, shared by the parent stream and every child stream so that cache
 * writes are serialized.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using log4net;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ChildCacheOperator
{
    public IObservable<IChangeSet<TObject, TKey>> CreateChildCaches<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childSelector,
        Func<TObject, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(observer =>
        {
            // A static counter gives each subscription's lock a distinct name.
            var childLock = new NamedLock($"{ResourceStrings.GetString(28459)}{Interlocked.Increment(ref instanceCounter)}");
            var anchors = new CompositeDisposable();
            var sourceCache = new SourceCache<TObject, TKey>(keySelector).AddTo(anchors);
            // Transforming to ChildCache is what fills the cache; DisposeMany disposes a
            // ChildCache when its parent is removed or replaced, and when this subscription ends.
            source.Synchronize(childLock)
                  .Transform(item => new ChildCache<TObject, TKey>(childLock, sourceCache, item, childSelector))
                  .DisposeMany()
                  .Subscribe()
                  .AddTo(anchors);
            sourceCache.Connect().Subscribe(observer).AddTo(anchors);
            return anchors;
        });
    }

    private static long instanceCounter;

    private sealed class ChildCache<TObject, TKey> : DisposableReactiveObject
    {
        public ChildCache(NamedLock childLock, SourceCache<TObject, TKey> cache, TObject item, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childSelector)
        {
            Parent = item;
            cache.AddOrUpdate(item);
            // Passing true to OnItemRemoved also removes children still in the cache when this
            // subscription is disposed. Removal then does not wait for the child stream to report
            // it.
            childSelector(Parent)
                .Synchronize(childLock)
                .OnItemRemoved(destination => cache.Remove(destination), true)
                .OnItemAdded(destination => cache.AddOrUpdate(destination))
                .OnItemUpdated((destination1, destination) => cache.AddOrUpdate(destination1))
                .Subscribe().AddTo(Anchors);
            Disposable.Create(() => cache.Edit(updater =>
            {
                // Only remove the parent if no newer entry has replaced it under the same key.
                var key = updater.GetKey(item);
                var current = updater.Lookup(key);
                // A value-type parent is matched by equality and a reference parent by identity.
                // An updated parent, or a child stored under the parent's key, is therefore left
                // in place.
                if (current.HasValue && (typeof(TObject).IsValueType
                        ? EqualityComparer<TObject>.Default.Equals(current.Value, item)
                        : ReferenceEquals(current.Value, item)))
                {
                    updater.RemoveKey(key);
                }
            })).AddTo(Anchors);
        }

        public TObject Parent { get; }
    }
}
