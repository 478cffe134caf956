using System.CodeDom.Compiler;

namespace LorraLia.Shared.ScreenOverlay;

[GeneratedCode("StronglyTypedId", "1.0.0-beta6")]
[global::System.ComponentModel.TypeConverterAttribute(typeof(OnScreenObjectId.OnScreenObjectIdTypeConverter))]
[global::System.Text.Json.Serialization.JsonConverterAttribute(typeof(OnScreenObjectId.OnScreenObjectIdSystemTextJsonConverter))]
public readonly struct OnScreenObjectId :
    global::System.ISpanFormattable,
    global::System.IParsable<OnScreenObjectId>,
    global::System.ISpanParsable<OnScreenObjectId>,
    global::System.IComparable<OnScreenObjectId>,
    global::System.IEquatable<OnScreenObjectId>
{
    private readonly string? _value;

    public readonly string? Value => _value;

    /// <summary>
    /// Initializes the <see cref="OnScreenObjectId"/>.
    /// </summary>
    /// <param name="value">The underlying <see cref=" string"/> Value.</param>
    public OnScreenObjectId(string? value)
    {

        _value = value;
    }

    public static readonly OnScreenObjectId Empty = new(null);

    /// <inheritdoc />
    public bool Equals(OnScreenObjectId other) => string.Equals(_value, other._value);

    /// <inheritdoc />
    public override bool Equals(object? obj)
    {
        if (obj is OnScreenObjectId other)
        {
            return Equals(other);
        }

        return false;
    }

    /// <inheritdoc />
    public override int GetHashCode() => Value?.GetHashCode() ?? 0;

    /// <inheritdoc />
    public override string ToString() => Value?.ToString() ?? string.Empty;

    public static bool operator ==(OnScreenObjectId a, OnScreenObjectId b) => a.Equals(b);

    public static bool operator !=(OnScreenObjectId a, OnScreenObjectId b) => !(a == b);

    public static bool operator >(OnScreenObjectId a, OnScreenObjectId b) => a.CompareTo(b) > 0;

    public static bool operator <(OnScreenObjectId a, OnScreenObjectId b) => a.CompareTo(b) < 0;

    public static bool operator >=(OnScreenObjectId a, OnScreenObjectId b) => a.CompareTo(b) >= 0;

    public static bool operator <=(OnScreenObjectId a, OnScreenObjectId b) => a.CompareTo(b) <= 0;

    public int CompareTo(OnScreenObjectId other) => string.CompareOrdinal(Value, other.Value);

    public static OnScreenObjectId Parse(string input) => Parse(input, provider: null);

    public static OnScreenObjectId Parse(string input, global::System.IFormatProvider? provider) =>
        new(input);

    public static bool TryParse([global::System.Diagnostics.CodeAnalysis.NotNullWhen(true)] string? input, global::System.IFormatProvider? provider, out OnScreenObjectId result)
    {
        if (input is not null)
        {
            result = new(input);
            return true;
        }

        result = default;
        return false;
    }


    /// <inheritdoc />
    public string ToString(string? format, global::System.IFormatProvider? formatProvider) => Value?.ToString() ?? string.Empty;

    public static OnScreenObjectId Parse(global::System.ReadOnlySpan<char> input, global::System.IFormatProvider? provider) =>
        new(input.ToString());

    public static bool TryParse(global::System.ReadOnlySpan<char> input, global::System.IFormatProvider? provider, out OnScreenObjectId result)
    {
        result = new(input.ToString());
        return true;
    }

    /// <inheritdoc />
    public bool TryFormat(global::System.Span<char> destination, out int charsWritten, global::System.ReadOnlySpan<char> format, global::System.IFormatProvider? provider)
    {
        var value = Value ?? string.Empty;
        if (((global::System.ReadOnlySpan<char>)value).TryCopyTo(destination))
        {
            charsWritten = value.Length;
            return true;
        }

        charsWritten = 0;
        return false;
    }

    /// <inheritdoc />
    public bool TryFormat(global::System.Span<char> destination, out int charsWritten, global::System.ReadOnlySpan<char> format = default) => TryFormat(destination, out charsWritten, format, null);

    public class OnScreenObjectIdTypeConverter : global::System.ComponentModel.TypeConverter
    {
        public override bool CanConvertFrom(global::System.ComponentModel.ITypeDescriptorContext? context, global::System.Type sourceType) =>
            sourceType == typeof(string);

        public override object? ConvertFrom(global::System.ComponentModel.ITypeDescriptorContext? context, global::System.Globalization.CultureInfo? culture, object value) =>
            new OnScreenObjectId((string)value);

        public override bool CanConvertTo(global::System.ComponentModel.ITypeDescriptorContext? context, global::System.Type? sourceType) =>
            sourceType == typeof(string);

        public override object? ConvertTo(global::System.ComponentModel.ITypeDescriptorContext? context, global::System.Globalization.CultureInfo? culture, object? value, global::System.Type destinationType) =>
            ((OnScreenObjectId)value!).Value;
    }

    public class OnScreenObjectIdSystemTextJsonConverter : global::System.Text.Json.Serialization.JsonConverter<OnScreenObjectId>
    {
        public override bool CanConvert(global::System.Type typeToConvert) => typeToConvert == typeof(OnScreenObjectId);

        public override OnScreenObjectId Read(ref global::System.Text.Json.Utf8JsonReader reader, global::System.Type typeToConvert, global::System.Text.Json.JsonSerializerOptions options) =>
            new((string)global::System.Text.Json.JsonSerializer.Deserialize(ref reader, typeof(string), options)!);

        public override void Write(global::System.Text.Json.Utf8JsonWriter writer, OnScreenObjectId value, global::System.Text.Json.JsonSerializerOptions options) =>
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Value, typeof(string), options);

        public override OnScreenObjectId ReadAsPropertyName(ref global::System.Text.Json.Utf8JsonReader reader, global::System.Type typeToConvert, global::System.Text.Json.JsonSerializerOptions options) =>
            new((string)global::System.Text.Json.JsonSerializer.Deserialize(ref reader, typeof(string), options)!);

        public override void WriteAsPropertyName(global::System.Text.Json.Utf8JsonWriter writer, OnScreenObjectId value, global::System.Text.Json.JsonSerializerOptions options) =>
            writer.WritePropertyName(value.Value ?? string.Empty);
    }
}
