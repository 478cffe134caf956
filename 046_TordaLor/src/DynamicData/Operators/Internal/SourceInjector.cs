/*
 * Merges a keyed change stream with the extra items each of its items pulls in, so subscribers see
 * one flat cache. Each subscription builds its own lock, cache and disposables. Source changes are
 * turned into Context objects, and each Context adds its parent item plus the items from that
 * parent's inner stream. Every cache write runs under the same lock. Disposing the subscription
 * tears down the source pipeline, all Contexts and the cache together.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class SourceInjector
{
    /// <summary>
    /// Shared across all subscriptions; incremented atomically so each subscription's lock gets a
    /// distinct name.
    /// </summary>
    private static long sidIndex;

    public IObservable<IChangeSet<TObject, TKey>> Inject<TObject, TKey>(IObservable<IChangeSet<TObject, TKey>> source, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> additionalSelector, Func<TObject, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(
            observer =>
            {
                var anchors = new CompositeDisposable();
                // One lock per subscription, shared by the source stream and every inner stream,
                // so their writes to headSource never interleave.
                var combineLock = new NamedLock($"SwitchIfEmptyVariable.Context_{Interlocked.Increment(ref sidIndex)}");
                var headSource = new SourceCache<TObject, TKey>(keySelector).AddTo(anchors);
                
                // DisposeMany disposes a Context when its source item is removed or replaced,
                // which removes that parent from headSource. The Subscribe only keeps the pipeline
                // alive; results reach the observer through headSource.
                source
                    .Synchronize(combineLock)
                    .Transform(item => new Context<TObject, TKey>(combineLock, headSource, item, additionalSelector))
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(anchors);
                
                // Connect replays what headSource already holds, so items added while the source
                // pipeline was wired up above still reach the observer.
                headSource.Connect()
                    .Subscribe(observer)
                    .AddTo(anchors);
                
                return anchors;
            });
    }

    private sealed class Context<TObject, TKey> : DisposableReactiveObject
    {
        public Context(NamedLock lockRef, SourceCache<TObject, TKey> cache, TObject item, Func<TObject, IObservable<IChangeSet<TObject, TKey>>> keySelector)
        {
            var currentKeySelector = keySelector;
            var currentItem = item;
            Parent = currentItem;

            // On disposal only the parent is removed; injected items leave the cache only when the
            // inner stream reports their removal.
            Disposable.Create(() => cache.Remove(currentItem))
                .AddTo(Anchors);

            // The result of the selector for this item is mirrored into the shared cache.
            // AddOrUpdate means an injected item with the same key as another entry replaces it.
            currentKeySelector(currentItem)
                .Synchronize(lockRef)
                .OnItemRemoved(removedItem => cache.Remove(removedItem), true)
                .OnItemAdded(addedItem => cache.AddOrUpdate(addedItem))
                .OnItemUpdated((updatedItem, removedItem) => cache.AddOrUpdate(updatedItem))
                .Subscribe()
                .AddTo(Anchors);
            
            // Runs after the inner subscription, so items the inner stream emits synchronously are
            // in the cache before the parent.
            cache.AddOrUpdate(currentItem);
        }

        public TObject Parent { get; }
    }
}
