using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LorraLia.Shared.Sharing.Services;

[TypeConverter(typeof(AuraShareIdTypeConverter))]
[JsonConverter(typeof(AuraShareIdSystemTextJsonConverter))]
[GeneratedCode("StronglyTypedId", "1.0.0-beta6")]
public struct AuraShareId : ISpanFormattable, IFormattable, IParsable<AuraShareId>, ISpanParsable<AuraShareId>, IComparable<AuraShareId>, IEquatable<AuraShareId>
{
    public static readonly AuraShareId Empty = new AuraShareId(string.Empty);

    public AuraShareId(string value)
    {
        Value = value;
    }

    public string Value { get; }

    public bool Equals(AuraShareId other)
    {
        return string.Equals(Value, other.Value, StringComparison.Ordinal);
    }

    public override bool Equals(object obj)
    {
        return obj is AuraShareId other && Equals(other);
    }

    public override int GetHashCode()
    {
        return Value == null ? 0 : StringComparer.Ordinal.GetHashCode(Value);
    }

    public override string ToString()
    {
        return Value;
    }

    public static bool operator ==(AuraShareId a, AuraShareId b) => a.Equals(b);

    public static bool operator !=(AuraShareId a, AuraShareId b) => !a.Equals(b);

    public static bool operator >(AuraShareId a, AuraShareId b) => a.CompareTo(b) > 0;

    public static bool operator <(AuraShareId a, AuraShareId b) => a.CompareTo(b) < 0;

    public static bool operator >=(AuraShareId a, AuraShareId b) => a.CompareTo(b) >= 0;

    public static bool operator <=(AuraShareId a, AuraShareId b) => a.CompareTo(b) <= 0;

    public int CompareTo(AuraShareId other)
    {
        return string.CompareOrdinal(Value, other.Value);
    }

    public static AuraShareId Parse(string input)
    {
        return new AuraShareId(input);
    }

    public static AuraShareId Parse(string input, IFormatProvider provider)
    {
        return new AuraShareId(input);
    }

    public static bool TryParse([NotNullWhen(true)] string input, IFormatProvider provider, out AuraShareId result)
    {
        if (input == null)
        {
            result = default;
            return false;
        }

        result = new AuraShareId(input);
        return true;
    }

    public string ToString(string format, IFormatProvider formatProvider)
    {
        return Value;
    }

    public static AuraShareId Parse(ReadOnlySpan<char> input, IFormatProvider provider)
    {
        return new AuraShareId(input.ToString());
    }

    public static bool TryParse(ReadOnlySpan<char> input, IFormatProvider provider, out AuraShareId result)
    {
        result = new AuraShareId(input.ToString());
        return true;
    }

    public bool TryFormat(Span<char> destination, out int charsWritten, ReadOnlySpan<char> format, IFormatProvider provider)
    {
        var text = Value ?? string.Empty;
        if (text.AsSpan().TryCopyTo(destination))
        {
            charsWritten = text.Length;
            return true;
        }

        charsWritten = 0;
        return false;
    }

    public bool TryFormat(Span<char> destination, out int charsWritten, ReadOnlySpan<char> format = default)
    {
        return TryFormat(destination, out charsWritten, format, null);
    }

    public class AuraShareIdTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        // This method is called when someone wants to 
        // use a string value to create AuraShareId values 
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // we can convert from a string
            if (value is string)
            {
                var input = (string)value;

                return new AuraShareId(input);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context,
            Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            return value.ToString();
        }
    }

    public class AuraShareIdSystemTextJsonConverter : JsonConverter<AuraShareId>
    {
        public override bool CanConvert(Type typeToConvert)
        {
            return typeToConvert == typeof(AuraShareId);
        }

        public override AuraShareId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return new AuraShareId(reader.GetString());
        }

        public override void Write(Utf8JsonWriter writer, AuraShareId value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.Value);
        }

        public override AuraShareId ReadAsPropertyName(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return new AuraShareId(reader.GetString());
        }

        public override void WriteAsPropertyName(Utf8JsonWriter writer, AuraShareId value, JsonSerializerOptions options)
        {
            writer.WritePropertyName(value.Value ?? string.Empty);
        }
    }
}
