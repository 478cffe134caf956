using System.Reactive.Linq;

namespace TordaLor.Scaffolding;

public static class ObservableHistoryExtensions
{
    /// <summary>
    /// Each value with the one before it; the first has default as previous.
    /// </summary>
    public static IObservable<(T Previous, T Current)> WithPrevious<T>(this IObservable<T> source)
    {
        return source.Scan((Previous: default(T), Current: default(T)), (pair, value) => (pair.Current, value));
    }
}
