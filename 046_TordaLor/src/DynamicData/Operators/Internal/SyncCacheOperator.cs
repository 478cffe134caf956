/*
 * Flattens a keyed change stream into one cache that holds each source item together with the
 * items its selector stream produces, all keyed by the same key selector. Each source item becomes
 * an entry that adds itself to the shared cache and mirrors its child changes into it. One lock
 * per subscription serializes the source and child streams. Subscribers receive the shared cache's
 * change sets.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class SyncCacheOperator
{
   /// <summary>
   /// Static, so it is shared by every subscription and gives each lock a distinct name.
   /// </summary>
   private static long sequence;

   public IObservable<IChangeSet<TObject, TKey>> MaintainCache<TObject, TKey>(
        IObservable<IChangeSet<TObject, TKey>> source,
        Func<TObject, IObservable<IChangeSet<TObject, TKey>>> manySelector,
        Func<TObject, TKey> keySelector)
    {
        return Observable.Create<IChangeSet<TObject, TKey>>(observer =>
        {
            var lockSelector = new NamedLock($"{StringLookup.Lookup(54147)}{Interlocked.Increment(ref sequence)}");
            var anchors = new CompositeDisposable();
            var lastEntries = new SourceCache<TObject, TKey>(keySelector).AddTo(anchors);

            source
                .Synchronize(lockSelector)
                .Transform(i => new SourceCacheEntry<TObject, TKey>(lockSelector, lastEntries, i, manySelector))
                .DisposeMany()
                .Subscribe()
                .AddTo(anchors);
            // This is connected after the source subscription, so items added during that
            // subscription reach the observer in the initial snapshot.
            lastEntries.Connect().Subscribe(observer).AddTo(anchors);
            return anchors;
        });
    }
    
    private sealed class SourceCacheEntry<TObject, TKey> : DisposableReactiveObject
    {
        public SourceCacheEntry(
            NamedLock source, 
            SourceCache<TObject, TKey> lastEntries, 
            TObject parent, 
            Func<TObject, IObservable<IChangeSet<TObject, TKey>>> manySelector)
        {
            Parent = parent;
            
            // The parent is added before its children are, so a child with an equal key overwrites
            // it.
            lastEntries.AddOrUpdate(parent);
  
            manySelector(parent)
                .Synchronize(source)
                .OnItemRemoved(lastEntries.Remove)
                .OnItemAdded(lastEntries.AddOrUpdate)
                .OnItemUpdated((current, _) => lastEntries.AddOrUpdate(current))
                .Subscribe()
                .AddTo(Anchors);
            
            // This runs when DisposeMany disposes the entry, after its source item is removed or
            // replaced.
            Disposable
                .Create(() => lastEntries.Remove(parent))
                .AddTo(Anchors);
        }

        public TObject Parent { get; }
    }
}
