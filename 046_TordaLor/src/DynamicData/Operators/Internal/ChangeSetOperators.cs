/*
 * Merges each parent item from the source change set, and every item in that parent's own child
 * change set, into one keyed cache that observers see as a single stream. One lock per
 * subscription is shared by the parent stream and all child streams. Each parent owns a
 * subscription object, and disposing it ends that parent's child stream and removes the parent
 * from the cache.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ChangeSetOperators
{
    /// <summary>
    /// Increased once per subscription so each lock gets its own name; the third subscriber's lock
    /// name ends in +3.
    /// </summary>
    private static long lockCounter;

    public IObservable<IChangeSet<TObject, TKey>> SwitchByKey<TObject,
        TKey>(
        IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> sourceChanges,
        Func<TObject, TKey> createFunc)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(
            observer =>
            {
                var disposable = new CompositeDisposable();
                var locker = new NamedLock($"TransformWithInlineUpdate+{Interlocked.Increment(ref lockCounter)}");
                var valueCache = new SourceCache<TObject, TKey>(createFunc).AddTo(disposable);

                // DisposeMany disposes a parent's subscription object when that parent is removed
                // or replaced, or when the pipeline is torn down.
                source
                    .Synchronize(locker)
                    .Transform(value => new KeyedSourceSubscription<TObject, TKey>(locker, valueCache, value, sourceChanges))
                    .DisposeMany()
                    .Subscribe().AddTo(disposable);

                // Connecting after the source pipeline is running means the observer's first
                // change set already holds any items added during setup.
                valueCache.Connect().Subscribe(observer).AddTo(disposable);

                return disposable;
            });
    }

    private sealed class KeyedSourceSubscription<TObject, TKey> : DisposableReactiveObject
    {
        private readonly TObject parent;

        public KeyedSourceSubscription(NamedLock locker, SourceCache<TObject, TKey> valueCache, TObject newparent,
            Func<TObject, IObservable<IChangeSet<TObject, TKey>>> sourceChanges)
        {
            parent = newparent;

            sourceChanges(newparent)
                .Synchronize(locker)
                .OnItemRemoved(valueCache.Remove)
                .OnItemAdded(valueCache.AddOrUpdate)
                .OnItemUpdated((newVal, _) => valueCache.AddOrUpdate(newVal))
                .Subscribe()
                .AddTo(Anchors);

            // Kept in Anchors so that disposing this object also takes the parent out of the
            // cache.
            Disposable.Create(() => valueCache.Remove(newparent)).AddTo(Anchors);

            valueCache.AddOrUpdate(newparent);
        }

        public TObject Parent => parent;
    }
}
