using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Linq;

namespace LorraLia.Shared.Items;

internal static class PropertyObservables
{
    /// <summary>
    /// The current value of the property, then each new value as the source raises PropertyChanged for it. Watches
    /// PropertyChanged itself: the woven auto-properties of the aura models raise it without ReactiveUI's own change
    /// notifications, which WhenAnyValue listens to.
    /// </summary>
    public static IObservable<TValue> Observe<T, TValue>(this T source, Expression<Func<T, TValue>> property)
        where T : INotifyPropertyChanged
    {
        var name = ((MemberExpression) property.Body).Member.Name;
        var getter = property.Compile();
        return Observable.Create<TValue>(observer =>
        {
            void Handler(object sender, PropertyChangedEventArgs args)
            {
                if (string.IsNullOrEmpty(args.PropertyName) || args.PropertyName == name)
                {
                    observer.OnNext(getter(source));
                }
            }

            source.PropertyChanged += Handler;
            observer.OnNext(getter(source));
            return () => source.PropertyChanged -= Handler;
        });
    }
}
