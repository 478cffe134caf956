/*
 * Flattens a keyed stream of parent items, together with each parent's child items from the
 * selector, into one cache stream. Each subscriber gets its own lock and result cache. Every
 * parent becomes a node that adds itself, mirrors its child changes into the shared cache, and
 * removes itself when disposed.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal
{
    internal sealed class TreeCacheOperators
    {
        /// <summary>
        /// Gives each lock a distinct name: the first subscription gets suffix 1, the next gets 2.
        /// </summary>
        private static long NamedLockCounter;

        public IObservable<IChangeSet<TObject, TKey>> AsHierarchicalCache<TObject, TKey>(
            IObservable<IChangeSet<TObject, TKey>> instance,
            Func<TObject, IObservable<IChangeSet<TObject, TKey>>> selector,
            Func<TObject, TKey> keyExtractor)
        {
            // The work runs per subscription, so two subscribers never share a result cache.
            return Observable.Create<IChangeSet<TObject, TKey>>(HandlerFunc);

            IDisposable HandlerFunc(IObserver<IChangeSet<TObject, TKey>> observer)
            {
                var disposable = new CompositeDisposable();
                // Parent changes and child changes both lock on this one object, so writes to
                // ResultCache stay serialized.
                var aggregator = new
                {
                    NamedLock = new NamedLock($"CrossCollectionSynchronization_{Interlocked.Increment(ref NamedLockCounter)}"),
                    ResultCache = new SourceCache<TObject, TKey>(keyExtractor).AddTo(disposable)
                };
                aggregator.ResultCache
                    .Connect()
                    .Subscribe(observer)
                    .AddTo(disposable);

                // DisposeMany disposes a node when its parent is removed or replaced, which runs
                // that node's cleanup.
                instance
                    .Synchronize(aggregator.NamedLock)
                    .Transform(parent => new CacheChildNode<TObject, TKey>(aggregator.NamedLock, aggregator.ResultCache, parent, selector))
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(disposable);

                return disposable;
            }
        }

        private sealed class CacheChildNode<TObject, TKey> : DisposableReactiveObject
        {
            private readonly TObject parent;

            public CacheChildNode(NamedLock namedLock, SourceCache<TObject, TKey> sourceCache, TObject parent, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> selector)
            {
                this.parent = parent;
                // Parents and children share one key space, so a child with a parent's key
                // overwrites it. For example, parent P with children A and B yields cache entries
                // P, A and B.
                sourceCache.AddOrUpdate(parent);
                selector(parent).Synchronize(namedLock)
                    .OnItemRemoved(x => sourceCache.Remove(x))
                    .OnItemAdded(x => sourceCache.AddOrUpdate(x))
                    .OnItemUpdated(((y, x) => sourceCache.AddOrUpdate(y)))
                    .Subscribe()
                    .AddTo(Anchors);
                // Registered last among the Anchors, so disposal removes the parent entry from the
                // result cache.
                Disposable.Create(() => sourceCache.Remove(parent)).AddTo(Anchors);
            }

            public TObject Parent => parent;
        }
    }
}
