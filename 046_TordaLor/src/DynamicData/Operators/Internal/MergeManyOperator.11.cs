/*
 * Flattens a keyed change-set stream and each item's own child change-sets into one cache that the
 * subscriber watches. Each source item becomes a ManagedItem that adds itself to the shared cache
 * and mirrors its child stream's adds, updates and removes into it. DisposeMany disposes a
 * ManagedItem when its item leaves the source, and its disposal removes the item from the cache.
 * One lock per subscription serializes writes from the source and from every child stream.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyOperator
{
    /// <summary>
    /// Shared by all subscriptions; Interlocked.Increment gives each subscription its own lock name
    /// suffix, so the first gets 1 and the second gets 2.
    /// </summary>
    private static long IdCounter;

    public IObservable<IChangeSet<T, TKey>> MergeMany<T, TKey>(
        IObservable<IChangeSet<T, TKey>> source,
        Func<T, IObservable<IChangeSet<T, TKey>>> manyFactory,
        Func<T, TKey> keySelector)
        where TKey : notnull
    {
        return Observable.Create<IChangeSet<T, TKey>>(
            observer =>
            {
                var disposableGroup = new CompositeDisposable();
                var outputCollectionIdDispenser = new NamedLock($"{StringResources.GetString(23390)}{Interlocked.Increment(ref IdCounter)}");
                var outputCollection = new SourceCache<T, TKey>(keySelector).AddTo(disposableGroup);

                // The subscriber is connected before the source is subscribed, so it sees every
                // item added to the cache.
                outputCollection
                    .Connect()
                    .Subscribe(observer)
                    .AddTo(disposableGroup);

                source
                    .Synchronize(outputCollectionIdDispenser)
                    .Transform(
                        child =>
                        {
                            return new ManagedItem<T, TKey>(outputCollectionIdDispenser, outputCollection, child, manyFactory);
                        })
                    .DisposeMany()
                    .Subscribe()
                    .AddTo(disposableGroup);

                return disposableGroup;
            });
    }

    private sealed class ManagedItem<T, TKey> : DisposableReactiveObject
        where TKey : notnull
    {
        private readonly T child;

        public ManagedItem(NamedLock outputCollectionIdDispenser, SourceCache<T, TKey> outputCollection, T child, Func<T, IObservable<IChangeSet<T, TKey>>> manyFactory)
        {
            this.child = child;

            // The parent goes in before its children, so a child whose key matches the parent's
            // replaces it through AddOrUpdate.
            outputCollection.AddOrUpdate(child);

            manyFactory(child)
                .Synchronize(outputCollectionIdDispenser)
                .OnItemRemoved(x => outputCollection.Remove(x), true)
                .OnItemAdded(x => outputCollection.AddOrUpdate(x))
                .OnItemUpdated((n, _) => outputCollection.AddOrUpdate(n))
                .Subscribe()
                .AddTo(Anchors);

            // This removal is by key, so it also removes a child entry that shares the parent's
            // key.
            Disposable.Create(() => outputCollection.Remove(child))
                .AddTo(Anchors);
        }

        public T Parent => child;
    }
}
