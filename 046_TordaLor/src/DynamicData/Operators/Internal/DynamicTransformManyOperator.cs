/*
 * Flattens a keyed change stream and each item's own child change stream into one keyed cache.
 * Each source item is written into the shared cache, and its child adds, updates and removals are
 * mirrored into that same cache. Every subscriber gets a fresh lock, cache and subscription set.
 * Source and child streams are synchronized on that lock, and the observer only ever sees the
 * cache's Connect stream. Disposing the returned composite tears all of it down.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using TordaLor.Scaffolding;
using DynamicData;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class DynamicTransformManyOperator
{
    /// <summary>
    /// Shared by all instances and incremented atomically, so each subscription's lock gets a
    /// distinct name.
    /// </summary>
    private static long lockCounter;

    /// <summary>
    /// This is a naive implementation that does not partition child observables
    /// based on child key, which is necessary in cases where child streams
    /// modify their respective keys
    /// </summary>
    public IObservable<IChangeSet<TObject, TKey>> Run<TObject, TKey>(IObservable<IChangeSet<TObject, TKey>> source, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childSelector, Func<TObject, TKey> keySelector)
    {
        // A new OperatorState is built for every subscriber, so no cache or lock is shared between
        // subscribers.
        return Observable.Create<IChangeSet<TObject, TKey>>(
            observer => new OperatorState<TObject, TKey>
            {
                KeySelector = keySelector,
                Source = source,
                ChildSelector = childSelector
            }.Subscribe(observer));
    }

    /// <summary>
    /// Holds one source item's footprint in the cache. Its Anchors hold the child subscription and
    /// the parent-removal action, so disposing it removes the parent and its children that are
    /// still present.
    /// </summary>
    private sealed class TransformedItem<TObject, TKey> : DisposableReactiveObject
    {
        private readonly TObject parent;

        public TransformedItem(TordaLor.Services.NamedLock gate, global::DynamicData.SourceCache<TObject, TKey> cache, TObject parentItem, Func<TObject, global::System.IObservable<global::DynamicData.IChangeSet<TObject, TKey>>> childSelector)
        {
            ChildSync sync = new();
            sync.Cache = cache;
            sync.Parent = parentItem;
            parent = sync.Parent;
            // The parent is written before the child stream is subscribed, so it enters the cache
            // ahead of its children.
            sync.Cache.AddOrUpdate(sync.Parent);
            // The child stream locks on the same gate as the source, which serializes all cache
            // writes. Because invokeOnUnsubscribe is true, unsubscribing removes every child still
            // held.
            childSelector(sync.Parent)
               .Synchronize(gate)
               .OnItemRemoved(sync.RemoveChild, invokeOnUnsubscribe: true)
               .OnItemAdded(sync.AddChild)
               .OnItemUpdated(sync.UpdateChild)
               .Subscribe()
               .AddTo(Anchors);
            Disposable.Create(
                    sync.RemoveParent
                )
               .AddTo(Anchors);
        }

        public TObject Parent => parent;

        private sealed class ChildSync
        {
            public global::DynamicData.SourceCache<TObject, TKey> Cache;
            public TObject Parent;

            internal void RemoveChild(TObject child)
            {
                // Removal goes by the key that the cache's selector computes. An entry with that
                // key is removed even if it was written by a parent or another child.
                Cache.Remove(child);
            }

            internal void AddChild(TObject child)
            {
                Cache.AddOrUpdate(child);
            }

            internal void UpdateChild(TObject current, TObject previous)
            {
                Cache.AddOrUpdate(current);
            }

            internal void RemoveParent()
            {
                Cache.Remove(Parent);
            }
        }
    }

    private sealed class OperatorState<TObject, TKey>
    {
        public Func<TObject, TKey> KeySelector;
        public IObservable<IChangeSet<TObject, TKey>> Source;
        public Func<TObject, IObservable<IChangeSet<TObject, TKey>>> ChildSelector;

        internal IDisposable Subscribe(IObserver<IChangeSet<TObject, TKey>> observer)
        {
            CompositeDisposable anchors = default;
            SubscriptionContext<TObject, TKey> context = new();
            context.State = this;
            // For example, the first subscription gets the name "complex_transform_1".
            context.Gate = new NamedLock($"complex_transform_{Interlocked.Increment(ref lockCounter)}");
            anchors = new CompositeDisposable();
            // The one key selector serves parents and children alike, so equal keys overwrite each
            // other through AddOrUpdate.
            context.Cache = new SourceCache<TObject, TKey>(KeySelector).AddTo(anchors);
            Source
                  .Synchronize(context.Gate)
                  .Transform(context.CreateItem, (IObservable<Func<TObject, bool>>)null)
                  .DisposeMany()
                  .Subscribe()
                  .AddTo(anchors);
            context.Cache.Connect()
             .Subscribe(observer)
             .AddTo(anchors);
            return anchors;
        }
    }

    private sealed class SubscriptionContext<TObject, TKey>
    {
        public TordaLor.Services.NamedLock Gate;
        public global::DynamicData.SourceCache<TObject, TKey> Cache;
        public DynamicTransformManyOperator.OperatorState<TObject, TKey> State;

        /// <summary>
        /// Transform calls this for each added or updated source item.
        /// </summary>
        internal DynamicTransformManyOperator.TransformedItem<TObject, TKey> CreateItem(TObject item)
        {
            return new TransformedItem<TObject, TKey>(Gate, Cache, item, State.ChildSelector);
        }
    }
}
