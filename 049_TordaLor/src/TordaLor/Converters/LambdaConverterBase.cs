using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TordaLor.Converters;

/// <summary>
/// WPF value converter made of two functions, one for each direction. A value of another type than
/// the function takes gives DependencyProperty.UnsetValue, so the binding uses its fallback.
/// </summary>
public abstract class LambdaConverterBase<TIn, TOut> : IValueConverter
{
    private readonly Func<TIn, TOut> convert;
    private readonly Func<TOut, TIn> convertBack;

    protected LambdaConverterBase(Func<TIn, TOut> convert, Func<TOut, TIn> convertBack)
    {
        this.convert = convert;
        this.convertBack = convertBack;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is TIn input ? convert(input) : DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is TOut output ? convertBack(output) : DependencyProperty.UnsetValue;
    }
}
