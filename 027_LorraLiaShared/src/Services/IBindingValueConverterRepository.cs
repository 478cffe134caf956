/*
 * Declares a registry of typed value converters, registered as delegates or IConverter instances
 * and looked up by source and target type. The static Instance gives all callers one shared
 * BindingValueConverterRepository.
 */
using System;
using TordaLor.Prism;

namespace LorraLia.Shared.Services;

public interface IBindingValueConverterRepository
{
    static IBindingValueConverterRepository Instance { get; } = new BindingValueConverterRepository();
    
    void RegisterConverter<TSource, TTarget>(Func<TSource, TTarget> converter);
    void RegisterConverter<TSource, TTarget>(IConverter<TSource, TTarget> converter);
    bool CanConvert(Type sourceType, Type targetType);
    object Convert(object value, Type targetType);
    bool TryConvert(object value, Type targetType, out object result);
    bool TryConvert<T>(object value, out T result);
}
