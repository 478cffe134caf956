/*
 * Flattens a stream of parent items and the change sets each parent supplies into one keyed cache,
 * which is what subscribers receive. Every parent becomes an ItemSubscription that puts the parent
 * itself in the cache and mirrors its child adds, updates and removals there. The source and all
 * child streams share one lock, so writes to the cache are serialized.
 */
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;
using System.Threading;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyChangeSetsOperator
{
    private static long id;
    public IObservable<IChangeSet<TObject, TKey>> MergeManyChangeSets<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childChangeSetsSelector,
        Func<TObject, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(observer =>
        {
            var mergedDisposable = new CompositeDisposable();
            // Interlocked.Increment gives each subscriber's lock a distinct name, even when
            // subscriptions happen concurrently.
            var locker = new NamedLock($"Deffered subscription syncrhonize lock {Interlocked.Increment(ref id)}");
            var dest = new SourceCache<TObject, TKey>(keySelector).AddTo(mergedDisposable);
            source
                .Synchronize(locker)
                .Transform(x => new ItemSubscription<TObject, TKey>(locker, dest, x, childChangeSetsSelector))
                .DisposeMany()
                .Subscribe()
                .AddTo(mergedDisposable);
            // Connecting after the source pipeline starts still delivers items already cached,
            // because Connect emits the current contents first.
            dest.Connect().Subscribe(observer).AddTo(mergedDisposable);

            return mergedDisposable;
        });
    }

    private sealed class ItemSubscription<TObject, TKey> : DisposableReactiveObject
    {
        public ItemSubscription(
            NamedLock locker,
            SourceCache<TObject, TKey> cache,
            TObject item,
            Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childChangeSetsSelector)
        {
            Parent = item;
            cache.AddOrUpdate(item);
            childChangeSetsSelector(item)
                .Synchronize(locker)
                .OnItemRemoved(x => cache.Remove(x), true)
                .OnItemAdded(x => cache.AddOrUpdate(x))
                .OnItemUpdated((u, _) => cache.AddOrUpdate(u))
                .Subscribe()
                .AddTo(Anchors);
            // Parent and children share one key space, so a child with the parent's key replaces
            // it.
            Disposable.Create(() => cache.Remove(item)).AddTo(Anchors);
        }

        public TObject Parent { get; }
    }
}
