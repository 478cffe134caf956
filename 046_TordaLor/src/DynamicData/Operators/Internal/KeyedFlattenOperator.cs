/*
 * Flattens a keyed change stream and each item's child change streams into one keyed cache, whose
 * changes go to the subscriber. Each source item gets a scope that adds the item, mirrors its
 * children's adds, updates and removals into the shared cache, and removes the item when disposed.
 * All cache writes are serialized on one per-subscription lock.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class KeyedFlattenOperator
{
    /// <summary>
    /// Incremented atomically so each subscription's lock gets a distinct name.
    /// </summary>
    private static long counter;

    public IObservable<IChangeSet<TObject, TKey>> MergeKeyedChanges<TObject, TKey>(IObservable<IChangeSet<TObject, TKey>> source, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childrenSelector, Func<TObject, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(
            observer =>
            {
                CompositeDisposable disposable = new CompositeDisposable();
                var context = new
                {
                    Id = new NamedLock($"ExpandObject_{Interlocked.Increment(ref counter)}"),
                    Results = new SourceCache<TObject, TKey>(keySelector).AddTo(disposable)
                };

                // DisposeMany disposes an item's scope when it leaves the source or on
                // unsubscribe, pulling the item and its children out of Results.
                source
                    .Synchronize(context.Id)
                    .Transform(w => new ItemSourceScope<TObject, TKey>(context.Id, context.Results, w, childrenSelector))
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(disposable);

                context.Results.Connect().Subscribe(observer).AddTo(disposable);
                
                return disposable; 
            });
    }

    private sealed class ItemSourceScope<TObject, TKey> : DisposableReactiveObject
    {
        private readonly TObject parent;

        public ItemSourceScope(NamedLock itemLock, SourceCache<TObject, TKey> cache, TObject item, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childrenSelector)
        {
            parent = item;
            cache.AddOrUpdate(item);

            childrenSelector.Invoke(item)
                .Synchronize(itemLock)
                .OnItemRemoved(removed => cache.Remove(removed), true)
                .OnItemAdded(added => cache.AddOrUpdate(added))
                .OnItemUpdated((value, _) => cache.AddOrUpdate(value))
                .Subscribe()
                .AddTo(Anchors);

            // Parents and children share one key space, so a child whose key equals another
            // entry's key overwrites it.
            Disposable.Create(() => cache.Remove(item)).AddTo(Anchors);
        }

        public TObject Parent => parent;
    }
}
