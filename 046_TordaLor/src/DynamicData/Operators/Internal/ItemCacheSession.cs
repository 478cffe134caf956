/*
 * Keeps one source item and its mirrored child items in the shared cache while the session lives.
 */
using System.Reactive.Linq;
using System.Reactive.Disposables;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ItemCacheSession<TObject, TKey> : DisposableReactiveObject
{
    public ItemCacheSession(
        NamedLock namedLock,
        SourceCache<TObject, TKey> parent,
        TObject value,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childrenSelector) 
    {
        Parent = value;
        parent.AddOrUpdate(value);
        
        // Child changes take the same lock as the source stream, so writes to the shared cache
        // never interleave.
        childrenSelector(value)
            .Synchronize(namedLock)
            .OnItemRemoved(x =>
            {
                parent.Remove(x);
            })
            .OnItemAdded(x =>
            {
                parent.AddOrUpdate(x);
            })
            .OnItemUpdated((current, previous) =>
            {
                parent.AddOrUpdate(current);
            })
            .Subscribe()
            .AddTo(Anchors);

        // Registered after the child subscription, so disposing Anchors stops child tracking and
        // then removes the item by its key.
        Disposable.Create(() =>
        {
            parent.Remove(value);
        }).AddTo(Anchors);
    }

    public TObject Parent { get; }
}
