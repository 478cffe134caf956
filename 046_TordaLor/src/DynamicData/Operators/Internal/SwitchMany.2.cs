/*
 * Flattens a change-set stream: each incoming item, plus every item from the stream sourceSelector
 * returns for it, goes into one SourceCache keyed by parentSelector, which the subscriber
 * observes. Each outer item gets a Subscription that mirrors its inner stream into the cache and
 * removes its entries on disposal, and DisposeMany disposes it when the item leaves the outer
 * stream. One lock per Bind subscription serializes outer and inner updates to the shared cache.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal {
    internal sealed class SwitchMany {
        /// <summary>
        /// Incremented per subscription so each lock gets its own name.
        /// </summary>
        private static long NamedLockCounter;

        public IObservable<IChangeSet<TObject, TChild>> Bind<TObject, TChild>(
            IObservable<IChangeSet<TObject, TChild>> connection,
            Func<TObject, IObservable<IChangeSet<TObject, TChild>>> sourceSelector,
            Func<TObject, TChild> parentSelector)
        {
            return Observable.Create<IChangeSet<TObject, TChild>>(
                observer =>
                {
                    var anchors = new CompositeDisposable();
                    var namedLock = new NamedLock($"SelectManyAndKeepParent-{Interlocked.Increment(ref NamedLockCounter)}");
                    var result = new SourceCache<TObject, TChild>(parentSelector).AddTo(anchors);

                    // Subscribed only for side effects, since changes reach the observer through
                    // result.
                    connection.Synchronize(namedLock)
                              .Transform(obj => new Subscription<TObject, TChild>(namedLock, result, obj, sourceSelector))
                              .DisposeMany()
                              .Subscribe()
                              .AddTo(anchors);

                    result.Connect().Subscribe(observer)
                          .AddTo(anchors);
                    
                    // Disposing anchors ends the outer pipeline, the cache and the observer link
                    // together.
                    return anchors;
                });
        }

        private sealed class Subscription<TObject, TChild> : DisposableReactiveObject
        {
            public Subscription(
                NamedLock namedLock, 
                SourceCache<TObject, TChild> source, 
                TObject obj,
                Func<TObject, IObservable<IChangeSet<TObject, TChild>>> sourceSelector)
            {
                Parent = obj;

                // Registered so that disposal removes the parent item from the cache.
                Disposable.Create(() => source.Remove(obj))
                         .AddTo(Anchors);
                
                source.AddOrUpdate(obj);

                sourceSelector(obj)
                    .Synchronize(namedLock)
                    .OnItemRemoved(x => source.Remove(x), invokeOnUnsubscribe: true)
                    .OnItemAdded(x => source.AddOrUpdate(x))
                    .OnItemUpdated((newItem, oldItem) => source.AddOrUpdate(newItem))
                    .Subscribe()
                    .AddTo(Anchors);
            }

            public TObject Parent { get; }
        }
    }
}
