using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyOperator
{
    private static long Sequence;
    
    public IObservable<IChangeSet<T, TKey>> ListenToChildren<T, TKey>(IObservable<IChangeSet<T, TKey>> source, Func<T, IObservable<IChangeSet<T, TKey>>> listenForChildrenSelector, Func<T, TKey> keySelector) where T : notnull where TKey : notnull
    {
        return Observable.Create<IChangeSet<T, TKey>>(observer =>
        {
            var disposables = new CompositeDisposable();
            var clonedSource = new SourceCache<T, TKey>(keySelector).AddTo(disposables);
            // Each subscription gets its own lock, so parent changes and every child stream of one
            // subscriber are serialized together, while separate subscribers never contend.
            var namedLock = new NamedLock($"{Interlocked.Increment(ref Sequence)}-lock");
            // DisposeMany disposes each lifetime when its parent is removed or replaced, which
            // drops the parent entry and ends its child subscription.
            source
                .Synchronize(namedLock)
                .Transform(x => new KeyedItemLifetime<T, TKey>(namedLock, clonedSource, x, listenForChildrenSelector))
                .DisposeMany()
                .Subscribe()
                .AddTo(disposables);
            // Subscribers observe only the flattened cache, never the source directly.
            clonedSource
                .Connect()
                .Subscribe(observer)
                .AddTo(disposables);
            return disposables;
        });
    }

    private sealed class KeyedItemLifetime<T, TKey> : DisposableReactiveObject where T : notnull where TKey : notnull
    {
        /// <summary>
        /// A small hack to be able to re-evaluate copied cached items and generate updates
        /// 
        /// In DynamicData each IObservable have to see (de-)activations at least once to properly maintain dependencies.
        /// Since TransformMany eventually destroys all children items once their parent is gone it means, that perfectly 
        /// normal cached items will surely encounter that deactivation.
        ///
        /// When using TransformMany/TransformChildren it means in two scenarios:
        /// * Parent is removed from the source cache (obvious outcome)
        /// * Parent is still in the source cache but Observable was altered (This one require creation of new Observable from scratch)
        /// </summary>
        public KeyedItemLifetime(NamedLock parentLock, SourceCache<T, TKey> source, T item, Func<T, IObservable<IChangeSet<T, TKey>>> listenForChildrenSelector)
        {
            Parent = item;

            // Registered before the child subscription, so on disposal Anchors removes the parent
            // from the flattened cache only after it has stopped listening for children, assuming
            // it disposes in reverse order.
            Disposable.Create(delegate {source.Remove(item);}).AddTo(Anchors);

            source.AddOrUpdate(item);

            // Child add, update and remove are applied to the same flattened cache as parents, so
            // a child sharing a parent's key overwrites it.
            listenForChildrenSelector(item)
                .Synchronize(parentLock)
                .OnItemRemoved(x => source.Remove(x))
                .OnItemAdded(x => source.AddOrUpdate(x))
                .OnItemUpdated((cur, prev) => source.AddOrUpdate(cur))
                .Subscribe()
                .AddTo(Anchors);
        }

        public T Parent { get; }
    }
}
