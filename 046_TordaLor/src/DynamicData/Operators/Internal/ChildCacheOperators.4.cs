/*
 * Merges a stream of parent items and the items each parent's expander yields into one shared
 * cache, and emits that cache's changes. Each parent gets a lifetime object that adds it to the
 * cache and mirrors its children's adds, updates and removals. Disposing the lifetime removes the
 * parent and its children. One lock per subscription serializes parent and child writes.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.DynamicData.Operators.Internal;

internal sealed class ChildCacheOperators
{
   #region Static Fields and Constants

   /// <summary>
   /// Incremented once per subscription so each lock gets its own name.
   /// </summary>
   private static long Counter;

   #endregion

   public IObservable<IChangeSet<TObject, TKey>> MergeChildCaches<TObject, TKey>(
       IObservable<IChangeSet<TObject, TKey>> parent,
       Func<TObject, IObservable<IChangeSet<TObject, TKey>>> childrenExpander,
       Func<TObject, TKey> childrenIdSelector)
   {
      return Observable.Create<IChangeSet<TObject, TKey>>(
          observer =>
          {
             var anchors = new CompositeDisposable();
             var @lock = new NamedLock($"{StringResources.GetString(12178)}{Interlocked.Increment(ref Counter)}");
             var destructionCache = new SourceCache<TObject, TKey>(childrenIdSelector).AddTo(anchors);

             // DisposeMany disposes a lifetime when its parent is removed or the subscription
             // ends, which clears that parent's entries from the cache.
             parent
                .Synchronize(@lock)
                .Transform(v => new ChildCacheLifetime<TObject, TKey>(@lock, destructionCache, v, childrenExpander))
                .DisposeMany()
                .Subscribe()
                .AddTo(anchors);

             destructionCache
                .Connect()
                .Subscribe(observer)
                .AddTo(anchors);

             // Disposing this tears down both subscriptions and the shared cache together.
             return anchors;
          });
   }

   private sealed class ChildCacheLifetime<TObject, TKey> : DisposableReactiveObject
   {
      public ChildCacheLifetime(NamedLock @Lock,
                                SourceCache<TObject, TKey> destructionCache,
                                TObject parent,
                                Func<TObject, IObservable<IChangeSet<TObject, TKey>>> recurser)
      {
         Parent = parent;

         destructionCache.AddOrUpdate(parent);
         
         Disposable.Create(() => destructionCache.Remove(parent)).AddTo(Anchors);

         recurser(parent)
             .Synchronize(@Lock)
             .OnItemRemoved(v => destructionCache.Remove(v), true)
             .OnItemAdded(v => destructionCache.AddOrUpdate(v))
             .OnItemUpdated((n, o) => destructionCache.AddOrUpdate(n))
             .Subscribe()
             .AddTo(Anchors);
      }

      public TObject Parent { get; }
   }
}
