/*
 * Merges a stream of parent entities, and each parent's own stream of child change sets, into one
 * shared cache whose changes go to the subscriber. Each subscription builds a SharedState that
 * holds a cache and a lock. Every parent from the source becomes an ItemSubscription, which puts
 * the parent itself into the cache and mirrors its children's adds, updates and removals there.
 * When a parent leaves the source, DisposeMany disposes its ItemSubscription, which ends the child
 * subscription and removes the parent's key. Parent and child streams are serialized on the same
 * lock.
 */
using System.Reactive.Linq;
using System;
using System.Reactive.Disposables;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal
{
    internal sealed class NestedChangeSetOperator
    {
        /// <summary>
        /// Static and incremented with Interlocked, so each subscription's lock name gets a
        /// distinct numeric suffix across all operator instances.
        /// </summary>
        private static long lockCounter;

        /// <summary>
        /// Nothing runs until the returned observable is subscribed, and each subscriber gets its
        /// own cache and lock through SubscribeClosure.Subscribe2.
        /// </summary>
        public IObservable<IChangeSet<TEntity, TPrimaryKey>> MergeManyChangeSets<TEntity, TPrimaryKey>(IObservable<IChangeSet<TEntity, TPrimaryKey>> source, Func<TEntity, IObservable<IChangeSet<TEntity, TPrimaryKey>>> getChildren, Func<TEntity, TPrimaryKey> getId)
        {
            return System.Reactive.Linq.Observable.Create<IChangeSet<TEntity, TPrimaryKey>>(new Func<IObserver<IChangeSet<TEntity, TPrimaryKey>>, IDisposable>(new SubscribeClosure<TEntity, TPrimaryKey>(){KeySelector = getId, Source = source, ChildSelector = getChildren}.Subscribe2));
        }

        private sealed class ItemSubscription<TEntity, TPrimaryKey> : DisposableReactiveObject
        {
            public ItemSubscription(NamedLock source, SourceCache<TEntity, TPrimaryKey> targetCache, TEntity parent, Func<TEntity, IObservable<IChangeSet<TEntity, TPrimaryKey>>> getChildren)
            {
                var callbacks = new ItemCallbacks
                {
                    Cache = targetCache,
                    Key = parent
                };
                Parent = callbacks.Key;

                // Parents and children share one cache keyed by getId, so a child whose key
                // matches a parent's overwrites that entry.
                callbacks.Cache.AddOrUpdate(callbacks.Key);
                getChildren(callbacks.Key)
                    .Synchronize(source)
                    .OnItemRemoved(callbacks.RemoveItem, true)
                    .OnItemAdded(callbacks.AddOrUpdateItem)
                    .OnItemUpdated(callbacks.ReplaceItem)
                    .Subscribe()
                    .AddTo(Anchors);
                Disposable.Create(callbacks.RemoveKey).AddTo(Anchors);
            }

            public TEntity Parent { get; }

            private sealed class ItemCallbacks
            {
                public SourceCache<TEntity, TPrimaryKey> Cache;
                public TEntity Key;

                internal void RemoveItem(TEntity item)
                {
                    Cache.Remove(item);
                }

                internal void AddOrUpdateItem(TEntity item)
                {
                    Cache.AddOrUpdate(item);
                }

                /// <summary>
                /// previous is unused, because AddOrUpdate replaces the entry that has the same key
                /// as current.
                /// </summary>
                internal void ReplaceItem(TEntity current, TEntity previous)
                {
                    Cache.AddOrUpdate(current);
                }

                internal void RemoveKey()
                {
                    Cache.Remove(Key);
                }
            }
        }

        private sealed class SubscribeClosure<TEntity, TPrimaryKey>
        {
            public Func<TEntity, TPrimaryKey> KeySelector;
            public IObservable<IChangeSet<TEntity, TPrimaryKey>> Source;
            public Func<TEntity, IObservable<IChangeSet<TEntity, TPrimaryKey>>> ChildSelector;

            internal IDisposable Subscribe2(IObserver<IChangeSet<TEntity, TPrimaryKey>> observer)
            {
                var state = new SharedState<TEntity, TPrimaryKey>();
                state.ParentClosure = this;
                // Passed to every ItemSubscription as well, so source changes and all child
                // callbacks never touch the cache at the same time.
                state.ItemLock = new NamedLock($"{ResourceStrings.GetString(26252)}{Interlocked.Increment(ref lockCounter)}");

                var anchors = new CompositeDisposable();
                state.Cache = new SourceCache<TEntity, TPrimaryKey>(KeySelector).AddTo(anchors);

                Source
                    .Synchronize(state.ItemLock)
                    .Transform(state.CreateItemSubscription)
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(anchors);

                // Subscribed after the source pipeline, so parents already in the cache still
                // reach the observer through the initial snapshot that Connect emits. Disposing
                // the returned composite ends the source subscription, which disposes the item
                // subscriptions, and disposes the cache.
                state.Cache.Connect().Subscribe(observer).AddTo(anchors);
                return anchors;
            }
        }

        private sealed class SharedState<TEntity, TPrimaryKey>
        {
            public NamedLock ItemLock;
            public SourceCache<TEntity, TPrimaryKey> Cache;
            public SubscribeClosure<TEntity, TPrimaryKey> ParentClosure;

            /// <summary>
            /// Used as the Transform selector, so it runs once for each parent the source adds.
            /// </summary>
            internal ItemSubscription<TEntity, TPrimaryKey> CreateItemSubscription(TEntity source)
            {
                return new ItemSubscription<TEntity, TPrimaryKey>(ItemLock, Cache, source, ParentClosure.ChildSelector);
            }
        }
    }
}
