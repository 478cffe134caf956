/*
 * Merges a stream of keyed items and each item's own child change sets into one shared cache, and
 * subscribers receive that cache's change stream. Each source item becomes an ItemSubscription
 * that adds the item to the cache and mirrors its child adds, updates and removals into it. A
 * named lock created once per subscription serializes the source and every child stream.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using DynamicData;
using TordaLor.DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;
using Unity;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class NestedChangeSetMerger
{
    /// <summary>
    /// Shared by all merges, so each merge's lock gets a distinct numbered name.
    /// </summary>
    private static long counter;
    public IObservable<IChangeSet<TObject, TKey>> MergeNestedChangeSets<TObject, TKey>(IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> recursiveSelector,
        Func<TObject, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(observer =>
        {
            var disposable = new CompositeDisposable();
            var cache = new SourceCache<TObject, TKey>(keySelector).AddTo(disposable);

            var namedLock = new TordaLor.Services.NamedLock($"TransformRecursivellyFlatten/{Interlocked.Increment(ref counter)}");

            // When a source item is removed or replaced, DisposeMany disposes its
            // ItemSubscription, which takes that parent out of the cache.
            source.Synchronize(namedLock).Transform(obj => new ItemSubscription<TObject, TKey>(namedLock, cache, obj, recursiveSelector))
                .DisposeMany()
                .Subscribe()
                .AddTo(disposable);

            cache.Connect().Subscribe(observer).AddTo(disposable);

            return disposable;
        });
    }

    private sealed class ItemSubscription<TObject, TKey> : DisposableReactiveObject
    {
        public ItemSubscription(NamedLock namedLock,  SourceCache<TObject, TKey> cache, TObject parent,  Func<TObject, IObservable<IChangeSet<TObject, TKey>>> recursiveSelector)
        {
            Parent = parent;
            // The parent is added before its child stream is subscribed.
            cache.AddOrUpdate(parent);
            
            recursiveSelector(Parent)
                .Synchronize(namedLock)
                .OnItemRemoved(x => cache.Remove(x))
                .OnItemAdded(x => cache.AddOrUpdate(x))
                .OnItemUpdated((newItem, oldItem) => cache.AddOrUpdate(newItem))
                .Subscribe()
                .AddTo(Anchors);

            // Runs when the item's subscription is disposed.
            Disposable.Create(() => cache.Remove(parent)).AddTo(Anchors);
        }

        public TObject Parent { get; }
    }
}
