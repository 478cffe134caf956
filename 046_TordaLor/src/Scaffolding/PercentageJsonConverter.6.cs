/*
 * Reads a Percentage from JSON in three forms: a number, a string such as "12.5%", or an object
 * whose Value property is matched case-insensitively. It always writes back a bare number, so
 * string and object inputs come back out as numbers. Every string branch goes through
 * ParsePercentage.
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
            // When the single-precision read fails, the value is read as a double and narrowed to
            // float.
            if (reader.TryGetSingle(out var value))
            {
                return new Percentage(value);
            }

            if (reader.TryGetDouble(out var dValue))
            {
                return new Percentage((float)dValue);
            }

            throw new JsonException("Unable to parse Percentage from JSON number.");
        }

        if (reader.TokenType == JsonTokenType.String)
        {
            return new Percentage(ParsePercentage(reader.GetString()));
        }

        if (reader.TokenType == JsonTokenType.StartObject)
        {
            // ParseValue consumes the whole object and leaves the reader on its end token, as a
            // converter must.
            using var document = JsonDocument.ParseValue(ref reader);
            var root = document.RootElement;
            if (root.ValueKind != JsonValueKind.Object)
            {
                throw new JsonException("Expected JSON object for Percentage.");
            }

            if (!TryGetPropertyIgnoreCase(root, nameof(Percentage.Value), out var valueElement))
            {
                throw new JsonException("Expected 'Value' property for Percentage.");
            }

            // Any other value kind, including null or a nested object, is rejected.
            return valueElement.ValueKind switch
            {
                JsonValueKind.Number when valueElement.TryGetSingle(out var floatValue) => new Percentage(floatValue),
                JsonValueKind.Number when valueElement.TryGetDouble(out var doubleValue) => new Percentage(
                    (float)doubleValue
                ),
                JsonValueKind.String => new Percentage(ParsePercentage(valueElement.GetString())),
                _ => throw new JsonException("Unsupported JSON value type for Percentage.")
            };
        }

        throw new JsonException("Unable to parse Percentage from JSON.");
    }

    public override void Write(Utf8JsonWriter writer, Percentage value, JsonSerializerOptions options)
    {
        writer.WriteNumberValue(value.Value);
    }

    internal static float ParsePercentage(string raw)
    {
        if (raw == null)
        {
            throw new JsonException("Percentage string value cannot be null.");
        }

        // Example: "  12.5% " trims to "12.5%", then TrimEnd drops every trailing '%' to give
        // "12.5", which parses to 12.5. Because the culture is invariant, "12,5" fails to parse.
        var trimmed = raw.Trim().TrimEnd('%');
        if (float.TryParse(trimmed, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
        {
            return value;
        }

        throw new JsonException($"Unable to parse '{trimmed}' as Percentage");
    }

    internal static bool TryGetPropertyIgnoreCase(JsonElement element, string propertyName, out JsonElement value)
    {
        // Returns the first case-insensitive match in document order, so if both "value" and
        // "Value" are present, the earlier one wins.
        foreach (var property in element.EnumerateObject())
        {
            if (string.Equals(property.Name, propertyName, StringComparison.OrdinalIgnoreCase))
            {
                value = property.Value;
                return true;
            }
        }

        value = default;
        return false;
    }
}
