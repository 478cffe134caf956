/*
 * Flattens a root change set and each root item's child change sets into one keyed cache, and
 * subscribers receive that cache's change stream. Each subscription gets its own cache and lock.
 * Every root item becomes a node that writes itself and its children into the cache under that
 * shared lock. Disposing the subscription tears all of it down.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class TransformToTreeOperator
{
    /// <summary>
    /// Counter that gives each subscription's lock a distinct name.
    /// </summary>
    private static long NameProvider;

    public IObservable<IChangeSet<TObject, TKey>> TransformToTree<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> rootObservable,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childrenObservableSelector,
        Func<TObject, TKey> keySelector)
        where TKey : notnull
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(delegate(IObserver<IChangeSet<TObject, TKey>> observer)
        {
            var cleanUp = new CompositeDisposable();
            var lockName = new NamedLock($"TreeFlatten-{Interlocked.Increment(ref NameProvider)}");
            var target = new SourceCache<TObject, TKey>(keySelector).AddTo(cleanUp);
            // Connected before the root is subscribed, so the observer sees the adds made while
            // nodes are being created.
            target.Connect().Subscribe(observer).AddTo(cleanUp);
            // DisposeMany disposes a node when its root item is removed or replaced, which removes
            // that item from the cache and ends its child subscription.
            rootObservable
                .Synchronize(lockName)
                .Transform(CreateNode)
                .DisposeMany()
                .Subscribe()
                .AddTo(cleanUp);
            return cleanUp;

            TreeFlattenNode<TObject, TKey> CreateNode(TObject item)
            {
                return new TreeFlattenNode<TObject, TKey>(lockName, target, item, childrenObservableSelector);
            }
        });
    }

    private sealed class TreeFlattenNode<TObject, TKey> : DisposableReactiveObject
        where TKey : notnull
    {
        private readonly TObject parent;

        public TreeFlattenNode(
            NamedLock target,
            SourceCache<TObject, TKey> lockName,
            TObject item,
            Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childrenObservableSelector)
        {
            parent = item;
            lockName.AddOrUpdate(item);
            // Removes the item from the cache when the node is disposed.
            Disposable.Create(() => { lockName.Remove(item); }).AddTo(Anchors);

            // Child changes are copied straight into the shared cache. Children get no node of
            // their own, so their children are never subscribed. On an update, only the first
            // argument is written.
            childrenObservableSelector(item)
                .Synchronize(target)
                .OnItemRemoved(b => lockName.Remove(b))
                .OnItemAdded(b => lockName.AddOrUpdate(b))
                .OnItemUpdated((c, b) => lockName.AddOrUpdate(c))
                .Subscribe()
                .AddTo(Anchors);
        }

        public TObject Parent => parent;
    }
}
