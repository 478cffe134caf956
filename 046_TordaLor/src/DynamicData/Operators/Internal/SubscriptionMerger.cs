/*
 * Flattens a keyed change stream and the child change stream each of its items selects into one
 * cache, and pushes that cache's changes to the subscriber. Source changes and every child's
 * changes pass through one lock per subscription, so parent and child writes to the cache don't
 * interleave. Each item gets a subscription object that adds it and mirrors its children into the
 * cache, and it removes the item again once that object is disposed.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class SubscriptionMerger
{
    private static long instanceCounter;

    public IObservable<IChangeSet<TObject, TKey>> MergeMany<TObject, TKey>(IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childSelector,
        Func<TObject, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(observer =>
        {
            var compositeDisposable = new CompositeDisposable();
            // The counter gives each subscription's lock its own name; for example, the third
            // subscription gets the suffix _3.
            var gate = new NamedLock($"{nameof(SubscriptionMerger)}.{nameof(MergeMany)}_{Interlocked.Increment(ref instanceCounter)}");
            var cache = new SourceCache<TObject, TKey>(keySelector).AddTo(compositeDisposable);

            source
                .Synchronize(gate)
                .Transform(item => new ItemSubscription<TObject, TKey>(gate, cache, item, childSelector))
                .DisposeMany()
                .Subscribe()
                .AddTo(compositeDisposable);

            // Connecting after the source subscription lets the observer's first change set
            // include items the source added synchronously.
            cache.Connect()
                .Subscribe(observer)
                .AddTo(compositeDisposable);

            return compositeDisposable;
        });
    }

    private sealed class ItemSubscription<TObject, TKey> : DisposableReactiveObject
    {
        private readonly TObject parent;

        public ItemSubscription(
            NamedLock gate,
            SourceCache<TObject, TKey> cache,
            TObject item,
            Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childSelector)
        {
            parent = item;
            cache.AddOrUpdate(item);
            Disposable.Create(() => cache.Remove(item)).AddTo(Anchors);
            childSelector(item)
                .Synchronize(gate)
                .OnItemRemoved(x => cache.Remove(x), true)
                .OnItemAdded(x => cache.AddOrUpdate(x))
                .OnItemUpdated((y, _) => cache.AddOrUpdate(y))
                .Subscribe()
                .AddTo(Anchors);
        }

        public TObject Parent => parent;
    }
}
