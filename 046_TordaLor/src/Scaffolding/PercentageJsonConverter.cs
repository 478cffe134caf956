using System.Text.Json.Serialization;
using System.Text.Json;

namespace TordaLor.Scaffolding;

/// <summary>
/// Accepts a percentage as a bare number, a string with or without a trailing '%', or an object
/// whose "value" holds either; anything else throws JsonException.
/// </summary>
internal sealed class PercentageJsonConverter : JsonConverter<Percentage>
{
    /// <summary>
    /// A number is taken as written, so 0.35 and "35%" give different values: 0.35 versus 35.
    /// </summary>
    public override Percentage Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // 1) If we see a raw numeric token
        if (reader.TokenType == JsonTokenType.Number)
        {
            // e.g. 0.35
            if (reader.TryGetSingle(out var numericFloat))
            {
                return new Percentage(numericFloat);
            }
            // Reached only when the number does not fit a float; the cast keeps the magnitude but
            // may lose precision.
            if (reader.TryGetDouble(out var numericDouble))
            {
                // for safety cast from double
                return new Percentage((float)numericDouble);
            }
            throw new JsonException("Unsupported numeric type for Percentage");
        }

        // 2) If we see a string token
        if (reader.TokenType == JsonTokenType.String)
        {
            // e.g. "0.35" or "35.5%" 
            var stringValue = reader.GetString();
            return new Percentage(ParsePercentage(stringValue));
        }

        // 3) If we see an object holding a "value" property
        if (reader.TokenType == JsonTokenType.StartObject)
        {
            // We can parse the entire object as a JsonDocument
            using var doc = JsonDocument.ParseValue(ref reader);
            // ParseValue consumes the whole object, leaving the reader on its closing brace as the
            // serializer expects.
            var root = doc.RootElement;
            if (root.ValueKind != JsonValueKind.Object)
            {
                throw new JsonException("Expected JSON object for Percentage");
            }

            // Find the "value" property in a case-insensitive manner
            if (!TryGetPropertyIgnoreCase(root, "value", out var valueElement))
            {
                throw new JsonException("No 'value' property found for Percentage object");
            }

            // The 'value' could be 0.35 (a number), or "35.5%" (a string), etc.
            switch (valueElement.ValueKind)
            {
                case JsonValueKind.Number:
                {
                    // Suppose it's 0.35
                    if (valueElement.TryGetSingle(out float floatVal))
                    {
                        return new Percentage(floatVal);
                    }
                    // Same fallback as the bare-number branch: a double that a float cannot hold
                    // is narrowed.
                    if (valueElement.TryGetDouble(out double doubleVal))
                    {
                        return new Percentage((float)doubleVal);
                    }
                    throw new JsonException("Unsupported token type for 'value' in Percentage");
                }
                case JsonValueKind.String:
                {
                    // For example "35.5%" or "0.35"
                    string? strVal = valueElement.GetString();
                    return new Percentage(ParsePercentage(strVal));
                }
                // Null, boolean, array or nested object values under "value" are rejected rather
                // than defaulted.
                default:
                    throw new JsonException("Unsupported token type for 'value' in Percentage");
            }
        }

        // 4) Otherwise, let's do a final fallback
        throw new JsonException("Cannot convert token type to Percentage");
    }

    /// <summary>
    /// Always writes a plain number, so a value read from "35%" round-trips as 35, not as a string.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, Percentage value, JsonSerializerOptions options)
    {
        writer.WriteNumberValue(value.Value);
    }

    // Utility to parse a float from strings like "0.35" or "35.5%"
    internal static float ParsePercentage(string? s)
    {
        // An empty or whitespace string passes this check and fails in TryParse below instead.
        if (s == null)
        {
            throw new JsonException("Null or empty string for Percentage");
        }

        // Remove trailing '%', handle InvariantCulture
        s = s.Trim().TrimEnd('%');
        // InvariantCulture keeps "35.5" parsing the same under locales that use a comma decimal
        // separator. Only trailing '%' signs are removed, so "35%%" parses as 35 but "%35" fails.
        if (float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var val))
        {
            return val;
        }

        throw new JsonException($"Unable to parse float from '{s}'");
    }

    /// <summary>
    /// Returns the first property whose name matches ignoring case; later duplicates such as
    /// "Value" after "value" are ignored.
    /// </summary>
    internal static bool TryGetPropertyIgnoreCase(JsonElement root, string propName, out JsonElement value)
    {
        foreach (JsonProperty prop in root.EnumerateObject())
        {
            if (string.Equals(prop.Name, propName, StringComparison.OrdinalIgnoreCase))
            {
                value = prop.Value;
                return true;
            }
        }

        value = default;
        return false;
    }
}
