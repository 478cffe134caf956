using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;

namespace TordaLor.Scaffolding;

public static class PropertyWaitExtensions
{
    /// <summary>
    /// Blocks until the property's value meets the condition (checked now and on each change of the property) or the
    /// timeout runs out; returns whether the condition was met.
    /// </summary>
    public static bool TryWaitForValue<TObject, T>(this TObject instance, Expression<Func<TObject, T>> property, Predicate<T> condition, TimeSpan timeout)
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
            return condition(getter(instance)) || conditionMet.Wait(timeout);
        }
        finally
        {
            instance.PropertyChanged -= OnPropertyChanged;
        }
    }
}
