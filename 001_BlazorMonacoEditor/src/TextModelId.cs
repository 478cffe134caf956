namespace BlazorMonacoEditor;

#nullable enable

using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

[GeneratedCode("StronglyTypedId", "1.0.0-beta6")]
[TypeConverter (typeof (TextModelId.TextModelIdTypeConverter))]
[JsonConverter (typeof (TextModelId.TextModelIdSystemTextJsonConverter))]
public struct TextModelId : ISpanFormattable, IParsable<TextModelId>, ISpanParsable<TextModelId>, IComparable<TextModelId>, IEquatable<TextModelId>
{
    private readonly string _value;

    
    public static readonly TextModelId Empty = new TextModelId (value: string.Empty);

    
    public readonly string Value => _value ??string.Empty;

    
    public TextModelId (string value)
    {
        _value = value;
    }

    public bool Equals (TextModelId other) => string.Equals (Value, other.Value, StringComparison.Ordinal);

    public override bool Equals(object? obj) => obj is TextModelId other && Equals (other);

    public override int GetHashCode () => Value.GetHashCode ();

    public override string ToString () => Value;

    
    public static bool operator == (TextModelId a, TextModelId b) => a.Equals (b);

    
    public static bool operator != (TextModelId a, TextModelId b) => !a.Equals (b);

    
    public static bool operator > (TextModelId a, TextModelId b) => a.CompareTo (b) > 0;

    
    public static bool operator < (TextModelId a, TextModelId b) => a.CompareTo (b) < 0;

    
    public static bool operator >= (TextModelId a, TextModelId b) => a.CompareTo (b) >= 0;

    
    public static bool operator <= (TextModelId a, TextModelId b) => a.CompareTo (b) <= 0;

    public int CompareTo (TextModelId other) => string.CompareOrdinal (Value, other.Value);

    public static TextModelId Parse (string input) => new TextModelId (input);

    public static TextModelId Parse (string input, IFormatProvider provider) => new TextModelId (input);

    public static bool TryParse ([NotNullWhen (true)] string? input, IFormatProvider provider, out TextModelId result)
    {
        if (input is null)
        {
            result = default;
            return false;
        }

        result = new TextModelId (input);
        return true;
    }

    public string ToString (string format, IFormatProvider formatProvider) => Value;

    public static TextModelId Parse (ReadOnlySpan<char> input) => new TextModelId (input.ToString ());

    public static TextModelId Parse (ReadOnlySpan<char> input, IFormatProvider provider) => new TextModelId (input.ToString ());

    public static bool TryParse (ReadOnlySpan<char> input, IFormatProvider provider, out TextModelId result)
    {
        result = new TextModelId (input.ToString ());
        return true;
    }

    public bool TryFormat (Span<char> destination, out int charsWritten, ReadOnlySpan<char> format, IFormatProvider provider)
    {
        var value = Value;
        if (destination.Length < value.Length)
        {
            charsWritten = 0;
            return false;
        }

        value.AsSpan ().CopyTo (destination);
        charsWritten = value.Length;
        return true;
    }

    public bool TryFormat (Span<char> destination, out int charsWritten, ReadOnlySpan<char> format = default)
        => TryFormat (destination, out charsWritten, format, null!);

    public class TextModelIdTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            => sourceType == typeof (string) || base.CanConvertFrom (context, sourceType);

        public override object? ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            => value is string stringValue
                ? new TextModelId (stringValue)
                : base.ConvertFrom (context, culture, value);

        public override bool CanConvertTo (ITypeDescriptorContext context, Type sourceType)
            => sourceType == typeof (string) || base.CanConvertTo (context, sourceType);

        public override object? ConvertTo (ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object? value, Type destinationType)
        {
            if (value is TextModelId idValue && destinationType == typeof (string))
            {
                return idValue.Value;
            }

            return base.ConvertTo (context, culture, value, destinationType);
        }
    }

    public class TextModelIdSystemTextJsonConverter : JsonConverter<TextModelId>
    {
        public override bool CanConvert (Type typeToConvert) => typeToConvert == typeof (TextModelId);

        public override TextModelId Read (ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            => new TextModelId (reader.GetString () ?? string.Empty);

        public override void Write (Utf8JsonWriter writer, TextModelId value, JsonSerializerOptions options)
            => writer.WriteStringValue (value.Value);

        public override TextModelId ReadAsPropertyName (ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            => new TextModelId (reader.GetString () ?? string.Empty);

        public override void WriteAsPropertyName (Utf8JsonWriter writer, TextModelId value, JsonSerializerOptions options)
            => writer.WritePropertyName (value.Value);
    }
}
