using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LorraLia.Shared.Sharing;

/// <summary>
/// The half of the id that the StronglyTypedId attribute stands for: a string value compared
/// ordinally, with the TypeConverter and System.Text.Json converters the attribute asks for.
/// </summary>
[GeneratedCode("StronglyTypedId", "1.0.0-beta6")]
[TypeConverter(typeof(AuraShareIdTypeConverter))]
[JsonConverter(typeof(AuraShareIdSystemTextJsonConverter))]
public partial struct AuraShareId
{
    public static readonly AuraShareId Empty = new(string.Empty);

    public AuraShareId(string value)
    {
        Value = value;
    }

    public string Value { get; }

    public bool Equals(AuraShareId other) => string.Equals(Value, other.Value, StringComparison.Ordinal);

    public override bool Equals(object obj) => obj is AuraShareId other && Equals(other);

    public override int GetHashCode() => Value == null ? 0 : StringComparer.Ordinal.GetHashCode(Value);

    public override string ToString() => Value;

    public static bool operator ==(AuraShareId a, AuraShareId b) => a.Equals(b);

    public static bool operator !=(AuraShareId a, AuraShareId b) => !a.Equals(b);

    public static AuraShareId Parse(string input) => new(input);

    /// <summary>
    /// Blank input gives <see cref="Empty"/> instead of an id holding null or whitespace.
    /// </summary>
    public static AuraShareId SafeCreate(string input) => string.IsNullOrWhiteSpace(input) ? Empty : new AuraShareId(input);

    public sealed class AuraShareIdTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return value is string stringValue ? new AuraShareId(stringValue) : base.ConvertFrom(context, culture, value);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return value is AuraShareId id && destinationType == typeof(string) ? id.Value : base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public sealed class AuraShareIdSystemTextJsonConverter : JsonConverter<AuraShareId>
    {
        public override AuraShareId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return new AuraShareId(reader.GetString());
        }

        public override void Write(Utf8JsonWriter writer, AuraShareId value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.Value);
        }
    }
}
