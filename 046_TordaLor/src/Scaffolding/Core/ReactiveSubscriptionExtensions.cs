namespace TordaLor.Scaffolding;

public static class ReactiveSubscriptionExtensions
{
    /// <summary>
    /// Subscribes so that an exception thrown by onNext goes to onError (as do errors of the
    /// source) instead of breaking the subscription chain.
    /// </summary>
    public static IDisposable SubscribeSafe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
    {
        return source.Subscribe(
            x =>
            {
                try
                {
                    onNext(x);
                }
                catch (Exception e)
                {
                    onError(e);
                }
            },
            onError);
    }
}

public static class TimeSpanExtensions
{
    public static TimeSpan Seconds(this int seconds) => TimeSpan.FromSeconds(seconds);

    public static TimeSpan Seconds(this double seconds) => TimeSpan.FromSeconds(seconds);
}

public static class ReactiveBindingExtensions
{
    /// <summary>
    /// Writes every value of the source into the property of the target (a member expression such
    /// as x => x.Context); the value type must be assignable to the property type.
    /// </summary>
    public static IDisposable BindToStrict<TValue, TTarget, TProperty>(this IObservable<TValue> source, TTarget target, System.Linq.Expressions.Expression<Func<TTarget, TProperty>> property)
        where TValue : TProperty
    {
        var propertyInfo = property.Body is System.Linq.Expressions.MemberExpression { Member: System.Reflection.PropertyInfo info }
            ? info
            : throw new ArgumentException($"Expected a property expression, got {property}", nameof(property));
        return source.Subscribe(x => propertyInfo.SetValue(target, x));
    }
}
