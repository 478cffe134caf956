/*
 * Converts Percentage to and from JSON. Reading accepts a bare number, a string such as "12.5%" or
 * " 40 ", or an object whose Value property, matched ignoring case, holds a number or such a
 * string. Any other token raises JsonException. Writing always emits Value as a bare number, so
 * strings and objects read in come back out as numbers.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TordaLor.Scaffolding;

internal sealed class PercentageJsonConverter : JsonConverter<Percentage>
{
    public override Percentage Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Number)
        {
            // If reading as a single fails, reading as a double is tried next, and the result is
            // narrowed to float by the cast.
            if (reader.TryGetSingle(out var singleValue))
            {
                return new Percentage(singleValue);
            }

            if (reader.TryGetDouble(out var doubleValue))
            {
                return new Percentage((float) doubleValue);
            }

            throw new JsonException("Number is not in supported format for percentage");
        }

        // A JSON null token does not match here and falls through to the unexpected-token
        // exception at the end.
        if (reader.TokenType == JsonTokenType.String)
        {
            return new Percentage(ParsePercentage(reader.GetString()));
        }

        if (reader.TokenType == JsonTokenType.StartObject)
        {
            // ParseValue consumes the whole object, leaving the reader on its EndObject token as
            // the converter contract requires.
            using var jsonDocument = JsonDocument.ParseValue(ref reader);
            var root = jsonDocument.RootElement;
            if (root.ValueKind != JsonValueKind.Object)
            {
                throw new JsonException("Object is expected");
            }
            // The first property whose name equals "Value" ignoring case is used, so {"value":5}
            // and {"VALUE":5} both read as 5.
            if (!TryGetPropertyIgnoreCase(root, nameof(Percentage.Value), out var valueProperty))
            {
                throw new JsonException($"Property \"{nameof(Percentage.Value)}\" is expected");
            }
            var valueKind = valueProperty.ValueKind;
            // Numbers follow the same single-then-double order as top-level tokens. Other kinds,
            // such as bool or null, fall through to the exception.
            if (valueKind == JsonValueKind.Number && valueProperty.TryGetSingle(out var singleValue))
            {
                return new Percentage(singleValue);
            }

            if (valueKind == JsonValueKind.Number && valueProperty.TryGetDouble(out var doubleValue))
            {
                return new Percentage((float) doubleValue);
            }

            if (valueKind == JsonValueKind.String)
            {
                return new Percentage(ParsePercentage(valueProperty.GetString()));
            }

            throw new JsonException("Property value is not in supported format for percentage");

        }

        throw new JsonException($"Unexpected token '{reader.TokenType}' when converting {nameof(Percentage)}");
    }

    internal static float ParsePercentage(string? value)
    { 
        if (value == null)
        {
            throw new JsonException("Value is expected");
        }

        // Trimming happens before the '%' signs are stripped, so outer spaces do not block them.
        // The number is not divided by 100: " 12.5% " becomes "12.5" and reads as 12.5.
        value = value.Trim().TrimEnd('%');
        // Invariant culture makes '.' the decimal separator, and NumberStyles.Float allows no
        // group separators, so "12,5%" fails and throws.
        if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsedValue))
        {
            return parsedValue;
        }

        throw new JsonException($"Unsupported value '{value}' for percentage");
    }

    internal static bool TryGetPropertyIgnoreCase(JsonElement element, string propertyName, out JsonElement value)
    {
        // value stays default when no property matches. Callers rely only on the returned flag.
        value = default;
        foreach (var property in element.EnumerateObject())
        {
            if (!string.Equals(property.Name, propertyName, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            value = property.Value;
            return true;
        }

        return false;
    }

    public override void Write(Utf8JsonWriter writer, Percentage value, JsonSerializerOptions options)
    {
        // Only Value is written, with no '%' sign or object wrapper.
        writer.WriteNumberValue(value.Value);
    }
}
