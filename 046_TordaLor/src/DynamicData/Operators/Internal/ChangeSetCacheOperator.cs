/*
 * Merges a keyed changeset stream and each item's child changesets into one cache that the
 * subscriber observes. For each subscription, every source item is wrapped in an ItemCacheSession
 * that writes the item and mirrors its children into a shared SourceCache. A per-subscription lock
 * serialises the source and child streams.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Kernel;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ChangeSetCacheOperator
{
    private static long namedLockCounter;

    public IObservable<IChangeSet<TObject, TKey>> Ouroboros<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> source, 
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childrenSelector,
        Func<TObject, TKey> keySelectorOverride) 
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(observer =>
        {
            var result = new CompositeDisposable();
            // The atomic counter gives concurrent subscriptions distinct lock names, so they do
            // not block each other.
            var namedLock = new NamedLock($"ObservableCache_Ouroboros_Global_{Interlocked.Increment(ref namedLockCounter)}");
            var parentCache = new SourceCache<TObject, TKey>(keySelectorOverride).AddTo(result);
            // DisposeMany disposes a session when its item leaves the source or the subscription
            // ends, which pulls that item out of parentCache.
            source
                .Synchronize(namedLock)
                .Transform(x => new ItemCacheSession<TObject, TKey>(namedLock, parentCache, x, childrenSelector))
                .DisposeMany()
                .Subscribe()
                .AddTo(result);
            parentCache.Connect().Subscribe(observer).AddTo(result);
            return result;
        });
    }
}
