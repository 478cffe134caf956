/*
 * Converts Percentage to and from JSON. Reading accepts a bare number, a numeric string with or
 * without a trailing percent sign, or an object with a Value property. Writing always emits the
 * bare number. Values are taken as written, so 54, "54%" and {"value":54} all pass 54 to the
 * Percentage constructor.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using JetBrains.Annotations;

namespace TordaLor.Scaffolding;

internal sealed class PercentageJsonConverter : JsonConverter<Percentage>
{
    public override Percentage Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Case A: Plain JSON number -> percent value
        if (reader.TokenType == JsonTokenType.Number)
        {
            // The double read is the fallback when the single read fails, and casting it to float
            // can lose precision.
            if (reader.TryGetSingle(out var numberAsSingle))
            {
                return new Percentage(numberAsSingle);
            }
            
            if (reader.TryGetDouble(out var numberValueAsDouble))
            {
                return new Percentage((float)numberValueAsDouble);
            }
            
            throw new JsonException("Invalid number");
        }

        // Case B: Plain JSON string ("54%", "54", or "54.5%")
        if (reader.TokenType == JsonTokenType.String)
        {
            return new Percentage(ParsePercentage(reader.GetString()));
        }

        // Case C: object with a Value property
        if (reader.TokenType == JsonTokenType.StartObject)
        {
            // ParseValue consumes the whole object and leaves the reader on its closing brace,
            // which is where the serializer expects a converter to stop.
            using var doc = JsonDocument.ParseValue(ref reader);
            var root = doc.RootElement;
            if (root.ValueKind != JsonValueKind.Object)
            {
                throw new JsonException("Invalid Percentage object");
            }

            // The first property whose name matches "Value" ignoring case is used, so "value" also
            // works; other properties are ignored.
            if (!TryGetPropertyIgnoreCase(root, nameof(Percentage.Value), out var valueElement))
            {
                throw new JsonException("Invalid Percentage object");
            }

            switch (valueElement.ValueKind)
            {
                case JsonValueKind.Number when valueElement.TryGetSingle(out var singleValue):
                    return new Percentage(singleValue);
                case JsonValueKind.Number when valueElement.TryGetDouble(out var doubleValue):
                    return new Percentage((float)doubleValue);
                case JsonValueKind.String:
                    return new Percentage(ParsePercentage(valueElement.GetString()));
                // A JSON null, boolean, array or nested object under Value ends here.
                default:
                    throw new JsonException("Invalid Percentage.Value token");
            }
        }

        // Any other top-level token, such as an array or true, is rejected.
        throw new JsonException("Invalid Percentage token");
    }

    public override void Write(Utf8JsonWriter writer, Percentage value, JsonSerializerOptions options)
    {
        writer.WriteNumberValue(value.Value);
    }

    internal static float ParsePercentage([AllowNull] string token)
    {
        if (token is null)
        {
            throw new JsonException("Percentage string token is null");
        }

        // Trim runs first, then TrimEnd drops every trailing percent sign. " 54.5% " becomes
        // "54.5" and "54%%" becomes "54", while "54 %" leaves "54 ", which Float style still
        // accepts.
        var normalized = token.Trim().TrimEnd('%');
        // Invariant culture with Float style accepts a dot decimal and an exponent but no
        // thousands separator, so "54,5%" throws.
        if (float.TryParse(normalized, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var parsed))
        {
            return parsed;
        }

        throw new JsonException($"Invalid Percentage string token: '{normalized}'");
    }

    internal static bool TryGetPropertyIgnoreCase(JsonElement element, string name, out JsonElement property)
    {
        foreach (var item in element.EnumerateObject())
        {
            if (string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase))
            {
                property = item.Value;
                return true;
            }
        }
        property = default;
        return false;
    }
}
