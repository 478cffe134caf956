using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;

namespace TordaLor.Scaffolding;

public static class PropertyWaitExtensions
{
    /// <summary>
    /// Blocks until the property's value meets the condition (checked now and on each change of the property) or the
    /// timeout runs out; returns whether the condition was met. A cancelled token ends the wait with an
    /// OperationCanceledException.
    /// </summary>
    public static bool TryWaitForValue<TObject, T>(this TObject instance, Expression<Func<TObject, T>> property, Predicate<T> condition, TimeSpan timeout, CancellationToken cancellationToken = default)
        where TObject : INotifyPropertyChanged
    {
        var getter = property.Compile();
        var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
        var name = (body as MemberExpression)?.Member.Name;
        using var conditionMet = new ManualResetEventSlim();

        void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if ((string.IsNullOrEmpty(args.PropertyName) || args.PropertyName == name) && condition(getter(instance)))
            {
                conditionMet.Set();
            }
        }

        instance.PropertyChanged += OnPropertyChanged;
        try
        {
            return condition(getter(instance)) || conditionMet.Wait(timeout, cancellationToken);
        }
        finally
        {
            instance.PropertyChanged -= OnPropertyChanged;
        }
    }
}
