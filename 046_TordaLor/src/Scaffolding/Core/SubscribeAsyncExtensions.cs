using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace TordaLor.Scaffolding;

public static class SubscribeAsyncExtensions
{
    /// <summary>
    /// Runs the handler for each value, one after another: the next value waits until the handler
    /// of the previous one has finished. Errors of the source or the handler go to onError (or are
    /// dropped when none is given) and end the subscription.
    /// </summary>
    public static IDisposable SubscribeAsync<T>(this IObservable<T> source, Func<T, Task> onNext, Action<Exception> onError = null)
    {
        return source
            .Select(x => Observable.FromAsync(() => onNext(x)))
            .Concat()
            .Subscribe(_ => { }, onError ?? (_ => { }));
    }

    /// <summary>
    /// Runs the handler for each value, ignoring the value.
    /// </summary>
    public static IDisposable SubscribeAsync<T>(this IObservable<T> source, Func<Task> onNext, Action<Exception> onError = null)
    {
        return source.SubscribeAsync(_ => onNext(), onError);
    }

    /// <summary>
    /// Runs a synchronous handler for each value; an exception it throws goes to onError.
    /// </summary>
    public static IDisposable SubscribeAsync<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError = null)
    {
        return source.SubscribeAsync(
            x =>
            {
                onNext(x);
                return Task.CompletedTask;
            },
            onError);
    }
}

public static class StartWithDefaultExtensions
{
    /// <summary>
    /// Emits default(T) first, so subscribers get a value before the source produces one.
    /// </summary>
    public static IObservable<T> StartWithDefault<T>(this IObservable<T> source)
    {
        return source.StartWith(default(T));
    }
}
