using System;
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace LorraLia.Shared.Services;

/// <summary>
/// Converters keyed by exact source and target type. A value already of the target type (or null
/// for a reference target) needs no converter; the last registration for a pair wins.
/// </summary>
public sealed class BindingValueConverterRepository : IBindingValueConverterRepository
{
    private readonly ConcurrentDictionary<(Type Source, Type Target), Func<object, object>> converters = new();

    public void RegisterConverter<TSource, TTarget>(Func<TSource, TTarget> converter)
    {
        ArgumentNullException.ThrowIfNull(converter);
        converters[(typeof(TSource), typeof(TTarget))] = value => converter((TSource)value);
    }

    public void RegisterConverter<TSource, TTarget>(IConverter<TSource, TTarget> converter)
    {
        ArgumentNullException.ThrowIfNull(converter);
        RegisterConverter<TSource, TTarget>(converter.Convert);
    }

    public bool CanConvert(Type sourceType, Type targetType)
    {
        return targetType.IsAssignableFrom(sourceType) || converters.ContainsKey((sourceType, targetType));
    }

    public object Convert(object value, Type targetType)
    {
        return TryConvert(value, targetType, out var result)
            ? result
            : throw new NotSupportedException($"No converter from {value?.GetType().Name ?? "null"} to {targetType.Name}");
    }

    public bool TryConvert(object value, Type targetType, out object result)
    {
        if (value == null)
        {
            result = null;
            return !targetType.IsValueType || Nullable.GetUnderlyingType(targetType) != null;
        }

        if (targetType.IsInstanceOfType(value))
        {
            result = value;
            return true;
        }

        if (converters.TryGetValue((value.GetType(), targetType), out var converter))
        {
            result = converter(value);
            return true;
        }

        result = null;
        return false;
    }

    public bool TryConvert<T>(object value, out T result)
    {
        if (TryConvert(value, typeof(T), out var converted))
        {
            result = (T)converted;
            return true;
        }

        result = default;
        return false;
    }
}
