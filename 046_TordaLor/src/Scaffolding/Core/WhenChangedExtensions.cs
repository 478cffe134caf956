using System;
using System.ComponentModel;
using System.Linq.Expressions;
using ReactiveUI;

namespace TordaLor.Scaffolding;

public static class WhenChangedExtensions
{
    /// <summary>
    /// Current value of the property, then each new value as the source raises PropertyChanged for it.
    /// </summary>
    public static IObservable<TValue> WhenChanged<T, TValue>(this T source, Expression<Func<T, TValue>> property)
        where T : class, INotifyPropertyChanged
    {
        return source.WhenAnyValue(property);
    }
}
