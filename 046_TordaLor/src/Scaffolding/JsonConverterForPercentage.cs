/*
 * Reads a Percentage from JSON given as a bare number, a string such as "12.5%", or an object with
 * a Value property in either of those forms. It always writes a bare number. Strings go through
 * ParsePercentString, which drops the percent sign without scaling, so "50%" and 50 give the same
 * value.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TordaLor.Scaffolding;

internal sealed class JsonConverterForPercentage : JsonConverter<Percentage>
{
    public override Percentage Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Number)
        {
            // Tries single precision first; the double path is a fallback whose result is narrowed
            // to float.
            if (reader.TryGetSingle(out var asFloat))
            {
                return new Percentage(asFloat);
            }
            if (reader.TryGetDouble(out var asDouble))
            {
                return new Percentage((float)asDouble);
            }
            throw new JsonException("Expected numeric percentage value.");
        }

        if (reader.TokenType == JsonTokenType.String)
        {
            return new Percentage(ParsePercentString(reader.GetString()));
        }

        if (reader.TokenType == JsonTokenType.StartObject)
        {
            // ParseValue consumes the whole object, so the reader is left on its closing brace, as
            // a converter must leave it.
            using var document = JsonDocument.ParseValue(ref reader);
            var element = document.RootElement;
            if (element.ValueKind != JsonValueKind.Object)
            {
                throw new JsonException("Expected JSON object for Percentage.");
            }
            // Matches "value", "VALUE" and so on. If several names match, the first one in
            // document order wins.
            if (!TryGetPropertyIgnoreCase(element, "Value", out var valueProperty))
            {
                throw new JsonException("Percentage object missing 'Value' property.");
            }

            var valueKind = valueProperty.ValueKind;
            // Number cases are tried in order, single before double. Any other kind, such as null
            // or bool, throws.
            return valueKind switch {
                JsonValueKind.Number when valueProperty.TryGetSingle(out var fromSingle) => new Percentage(fromSingle),
                JsonValueKind.Number when valueProperty.TryGetDouble(out var fromDouble) => new Percentage((float)fromDouble),
                JsonValueKind.String => new Percentage(ParsePercentString(valueProperty.GetString())),
                _ => throw new JsonException("Unsupported Percentage value representation.")
            };
        }

        throw new JsonException("Unsupported Percentage representation.");
    }

    public override void Write(Utf8JsonWriter writer, Percentage value, JsonSerializerOptions options)
    {
        // Only the numeric form is written, so output read back always takes the Number branch.
        writer.WriteNumberValue(value.Value);
    }

    internal static float ParsePercentString(string value)
    {
        if (value is null)
        {
            throw new JsonException("Percentage value cannot be null.");
        }

        // Whitespace is trimmed first, then every trailing '%'. For example " 50 %" becomes "50 "
        // and "50%%" becomes "50". The leftover trailing space is accepted by NumberStyles.Float.
        // The value is not divided by 100.
        var trimmed = value.Trim().TrimEnd('%');
        // Invariant culture with NumberStyles.Float accepts "12.5" and "1e2", but rejects "1,5"
        // because thousands separators are not allowed.
        if (!float.TryParse(
                trimmed,
                NumberStyles.Float,
                CultureInfo.InvariantCulture,
                out var result))
        {
            throw new JsonException($"Unable to parse '{trimmed}' as Percentage.");
        }

        return result;
    }

    internal static bool TryGetPropertyIgnoreCase(JsonElement element, string propertyName, out JsonElement property)
    {
        // A linear scan over the properties, needed because JsonElement's own lookup is
        // case-sensitive.
        foreach (var candidate in element.EnumerateObject())
        {
            if (!string.Equals(candidate.Name, propertyName, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            property = candidate.Value;
            return true;
        }

        property = default;
        return false;
    }
}
