using System.Reactive.Linq;
using DynamicData;

namespace TordaLor.Scaffolding;

public static class ObservableCacheExtensions
{
    /// <summary>
    /// The item stored under the key now (default when there is none), then every later value:
    /// the new item on add or update, default on removal.
    /// </summary>
    public static IObservable<TObject> WatchCurrentValue<TObject, TKey>(this IObservableCache<TObject, TKey> cache, TKey key)
        where TKey : notnull
    {
        return Observable.Defer(() =>
        {
            var changes = cache.Watch(key).Select(x => x.Reason == ChangeReason.Remove ? default : x.Current);
            return cache.Lookup(key).HasValue ? changes : changes.StartWith(default(TObject));
        });
    }

    /// <summary>
    /// Null for no errors, the error itself for one, an AggregateException for several.
    /// </summary>
    public static Exception ToExceptionOrDefault(this IReadOnlyList<Exception> errors)
    {
        return errors.Count switch
        {
            0 => null,
            1 => errors[0],
            _ => new AggregateException(errors)
        };
    }
}
