/*
 * Merges a keyed source and each item's child change set stream into one shared cache, which is
 * the output stream. Each source item gets a scope that adds the item itself, follows its child
 * stream into the same cache, and removes both when the scope is disposed.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class MergeManyChangeSetsOperator
{
    private static long idProvider;

    public IObservable<IChangeSet<TChild, TKey>> MergeManyChangeSets<TChild, TKey>(
        IObservable<IChangeSet<TChild, TKey>> source,
        Func<TChild, IObservable<IChangeSet<TChild, TKey>>> selectChildChangesetObservable,
        Func<TChild, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TChild, TKey>>(
            observer =>
            {
                var disposables = new CompositeDisposable();
                // The counter gives each subscription its own lock name. Source and child streams
                // all synchronize on this lock, so their writes to the shared cache do not
                // interleave.
                var globalLock = new NamedLock($"singleCache_{Interlocked.Increment(ref idProvider)}");
                var dependencies = new SourceCache<TChild, TKey>(keySelector).AddTo(disposables);

                // subscribe all trees, merging into a singe flat cache,
                source.Synchronize(globalLock)
                      .Transform(c => new ChildItemScope<TChild, TKey>(globalLock, dependencies, c, selectChildChangesetObservable))
                      .DisposeMany()
                      .Subscribe()
                      .AddTo(disposables);

                dependencies.Connect()
                            .Subscribe(observer)
                            .AddTo(disposables);

                return disposables;
            });
    }

    private sealed class ChildItemScope<TChild, TKey> : DisposableReactiveObject
    {
        public ChildItemScope(
            NamedLock globalLock,
            SourceCache<TChild, TKey> cache,
            TChild value,
            Func<TChild, IObservable<IChangeSet<TChild, TKey>>> getter)
        {
            Parent = value;

            // Parent and children share one cache, so a child with the parent's key overwrites it.
            cache.AddOrUpdate(value);

            getter(value)
                .Synchronize(globalLock)
                .OnItemRemoved(x => cache.Remove(x), true)
                .OnItemAdded(x => cache.AddOrUpdate(x))
                .OnItemUpdated((x, _) => cache.AddOrUpdate(x))
                .Subscribe()
                .AddTo(Anchors);

            Disposable
                .Create(() => cache.Remove(value))
                .AddTo(Anchors);
        }

        public TChild Parent { get; }
    }
}
