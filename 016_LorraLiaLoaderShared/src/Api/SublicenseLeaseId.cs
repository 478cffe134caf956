using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LorraLia.Loader.Shared.Api
{
    [TypeConverter(typeof(SublicenseLeaseId.SublicenseLeaseIdTypeConverter))]
    [JsonConverter(typeof(SublicenseLeaseId.SublicenseLeaseIdSystemTextJsonConverter))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("StronglyTypedId", "1.0.0-beta6")]
    public struct SublicenseLeaseId : IComparable<SublicenseLeaseId>, IEquatable<SublicenseLeaseId>, IFormattable
    {
        private readonly string value;
        public static readonly SublicenseLeaseId Empty;
        public readonly string Value { get { return value; } }
        public SublicenseLeaseId(string value)
        {
            this.value = value;
        }
        public bool Equals(SublicenseLeaseId other)
        {
            return string.Equals(value, other.value, StringComparison.Ordinal);
        }
        public override bool Equals(object obj)
        {
            return obj is SublicenseLeaseId other && Equals(other);
        }
        public override int GetHashCode()
        {
            return value == null ? 0 : value.GetHashCode();
        }
        public override string ToString()
        {
            return value;
        }
        public static bool operator ==(SublicenseLeaseId a, SublicenseLeaseId b)
        {
            return a.Equals(b);
        }
        public static bool operator !=(SublicenseLeaseId a, SublicenseLeaseId b)
        {
            return !a.Equals(b);
        }
        public static bool operator >(SublicenseLeaseId a, SublicenseLeaseId b)
        {
            return a.CompareTo(b) > 0;
        }
        public static bool operator <(SublicenseLeaseId a, SublicenseLeaseId b)
        {
            return a.CompareTo(b) < 0;
        }
        public static bool operator >=(SublicenseLeaseId a, SublicenseLeaseId b)
        {
            return a.CompareTo(b) >= 0;
        }
        public static bool operator <=(SublicenseLeaseId a, SublicenseLeaseId b)
        {
            return a.CompareTo(b) <= 0;
        }
        public int CompareTo(SublicenseLeaseId other)
        {
            return string.CompareOrdinal(value, other.value);
        }
        public static SublicenseLeaseId Parse(string input)
        {
            return new SublicenseLeaseId(input);
        }
        public string ToString(string format, IFormatProvider formatProvider)
        {
            return value;
        }
        public class SublicenseLeaseIdTypeConverter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
            }
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (value is string stringValue)
                {
                    return new SublicenseLeaseId(stringValue);
                }
                return base.ConvertFrom(context, culture, value);
            }
            public override bool CanConvertTo(ITypeDescriptorContext context, Type sourceType)
            {
                return sourceType == typeof(string) || base.CanConvertTo(context, sourceType);
            }
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (value is SublicenseLeaseId id && destinationType == typeof(string))
                {
                    return id.Value;
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
        public class SublicenseLeaseIdSystemTextJsonConverter : JsonConverter<SublicenseLeaseId>
        {
            public override bool CanConvert(Type typeToConvert)
            {
                return typeToConvert == typeof(SublicenseLeaseId);
            }
            public override SublicenseLeaseId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                return new SublicenseLeaseId(reader.GetString());
            }
            public override void Write(Utf8JsonWriter writer, SublicenseLeaseId value, JsonSerializerOptions options)
            {
                writer.WriteStringValue(value.Value);
            }
        }
    }
}
