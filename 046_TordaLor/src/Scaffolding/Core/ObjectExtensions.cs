using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;

namespace TordaLor.Scaffolding;

public static class ObjectExtensions
{
    /// <summary>
    /// Adds the item to the collection (e.g. a disposable to Anchors, so it is disposed with them);
    /// returns the item.
    /// </summary>
    public static T AddTo<T, TItem>(this T instance, ICollection<TItem> collection) where T : TItem
    {
        if (collection == null)
        {
            throw new ArgumentNullException(nameof(collection));
        }

        collection.Add(instance);
        return instance;
    }

    /// <summary>
    /// Text for logs: "null" for null, the items in brackets for a collection, ToString otherwise.
    /// </summary>
    public static string DumpToString(this object value)
    {
        return value switch
        {
            null => "null",
            string text => text,
            IEnumerable enumerable => $"[{string.Join(", ", enumerable.Cast<object>().Select(x => x == null ? "null" : x.ToString()))}]",
            _ => value.ToString()
        };
    }

    /// <summary>
    /// The value as indented JSON, for logs.
    /// </summary>
    public static string DumpToTextRaw(this object value)
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(value, Newtonsoft.Json.Formatting.Indented);
    }

    public static string ToJson(this object value)
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(value);
    }

    public static string AsJson(this object value) => ToJson(value);

    /// <summary>
    /// The value; throws ArgumentNullException naming the argument when it is null.
    /// </summary>
    public static T GuardNotNull<T>(this T value, string argumentName)
    {
        return value ?? throw new ArgumentNullException(argumentName);
    }
}

public static class ReactiveExtensions
{
    public static IObservable<Unit> ToUnit<T>(this IObservable<T> source)
    {
        return source.Select(_ => Unit.Default);
    }

    /// <summary>
    /// PropertyChanged events of the source, restricted to the given properties (all properties when none are given).
    /// </summary>
    public static IObservable<EventPattern<PropertyChangedEventArgs>> WhenAnyProperty<T>(this T source, params Expression<Func<T, object>>[] properties)
        where T : INotifyPropertyChanged
    {
        var names = new HashSet<string>(properties.Select(GetPropertyName));
        return Observable
            .FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(h => source.PropertyChanged += h, h => source.PropertyChanged -= h)
            .Where(x => names.Count == 0 || string.IsNullOrEmpty(x.EventArgs.PropertyName) || names.Contains(x.EventArgs.PropertyName));
    }

    private static string GetPropertyName<T>(Expression<Func<T, object>> expression)
    {
        var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
        return body is MemberExpression member
            ? member.Member.Name
            : throw new ArgumentException($"Expected a property access, got {expression}", nameof(expression));
    }
}
