/*
 * Combines each source item and the child items its factory streams into one keyed cache, which is
 * what subscribers see. Each source item gets a holder. The holder adds the item to the shared
 * cache and mirrors its child change set's adds, updates and removes into that cache. When the
 * holder is disposed, it removes the item. DisposeMany disposes a holder when its source item
 * leaves. Disposing the returned subscription disposes everything collected in anchors.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class CachedTransformOperator
{
    private static long counter;
        
    public IObservable<IChangeSet<TDestination, TKey>> RunCollection<TDestination, TKey>(IObservable<IChangeSet<TDestination, TKey>> source, Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> itemFactory, Func<TDestination, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TDestination, TKey>>(observer =>
        {
            var anchors = new CompositeDisposable();
            var destins = new SourceCache<TDestination, TKey>(keySelector).AddTo(anchors);
            // Each subscription gets its own lock object, numbered from a process-wide counter.
            // Source and child streams of that subscription synchronize on it, so their
            // notifications are handled one at a time.
            var locker = new NamedLock($"[DynamicDataOperators@RunCollection] Lock #{Interlocked.Increment(ref counter)}");
            
            source.Synchronize(locker)
                .Transform(x => new CachedItemHolder<TDestination, TKey>(locker, destins, x, itemFactory))
                .DisposeMany()
                .Subscribe()
                .AddTo(anchors);
            destins.Connect().Subscribe(observer).AddTo(anchors);
            return anchors;
        });
    }
        
    private sealed class CachedItemHolder<TDestination, TKey> : DisposableReactiveObject
        {
            private readonly TDestination parent;

            public CachedItemHolder(NamedLock locker, SourceCache<TDestination, TKey> destins, TDestination parent, Func<TDestination, IObservable<IChangeSet<TDestination, TKey>>> childQueryFn)
            {
                this.parent = parent;
                destins.AddOrUpdate(parent);

                // Children are stored by key alongside parents. A child sharing a key with another
                // item overwrites it, and a child removal removes that key whichever holder added
                // it.
                childQueryFn(parent).Synchronize(locker).OnItemRemoved(destins.Remove).OnItemAdded(destins.AddOrUpdate).OnItemUpdated((newItem, oldItem) => destins.AddOrUpdate(newItem)).Subscribe().AddTo(Anchors);

                Disposable.Create(() => destins.Remove(parent)).AddTo(Anchors);
            }

            public TDestination Parent => parent;
        }
}
