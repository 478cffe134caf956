/*
 * Reads a Percentage from JSON given as a number, a numeric string with an optional trailing
 * percent sign, or an object whose Value property, matched regardless of case, holds either form.
 * Strings are parsed with the invariant culture and the number is kept as written, not divided by
 * 100. Writing always emits a bare number. Any other token, an unparsable string, a null string or
 * an object without Value throws JsonException.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using TordaLor.Scaffolding;

namespace TordaLor.Scaffolding;

internal sealed class PercentageJsonConverter : JsonConverter<Percentage>
{
    public override Percentage Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Number)
        {
            // When TryGetSingle fails, the value is read as a double and narrowed to float by the
            // cast.
            if (reader.TryGetSingle(out var f))
            {
                return new Percentage(f);
            }

            if (reader.TryGetDouble(out var d))
            {
                return new Percentage((float) d);
            }

            throw new JsonException("Invalid JSON value for Percentage: expected a number.");
        }

        if (reader.TokenType == JsonTokenType.String)
        {
            return new Percentage(ParsePercentageText(reader.GetString()));
        }

        if (reader.TokenType == JsonTokenType.StartObject)
        {
            // ParseValue consumes the whole object, leaving the reader on its closing token as a
            // converter must.
            using var doc = JsonDocument.ParseValue(ref reader);
            var root = doc.RootElement;

            if (root.ValueKind != JsonValueKind.Object)
            {
                throw new JsonException("Invalid JSON value for Percentage. Expected a number, a string with value as '15%' or { \"Value\" : 15 }");
            }

            // The first property named Value in any casing wins, e.g. "value" or "VALUE".
            if (!TryGetPropertyIgnoreCase(root, "Value", out var valueElement))
            {
                throw new JsonException("Percentage must be an object with a 'Value' field.");
            }

            return valueElement.ValueKind switch
            {
                JsonValueKind.Number when valueElement.TryGetSingle(out float fromFloat) => new Percentage(fromFloat),
                JsonValueKind.Number when valueElement.TryGetDouble(out double fromDouble) => new Percentage((float)fromDouble),
                JsonValueKind.String => new Percentage(ParsePercentageText(valueElement.GetString())),
                _ => throw new JsonException("Invalid JSON value for Percentage. Value must be either a number or a string")
            };
        }
        
        throw new JsonException("Invalid JSON value for Percentage. Expected an object or a number or a string.");
    }

    public override void Write(Utf8JsonWriter writer, Percentage value, JsonSerializerOptions options)
    {
        // Only the number is written, so "15%" or { "Value": 15 } read in comes back out as 15.
        writer.WriteNumberValue(value.Value);
    }

    internal static float ParsePercentageText(string value)
    {
        if (value == null)
        {
            throw new JsonException("Null is not a valid value for Percentage");
        }
        
        //
        // Value from string stands for percentage, e.g. '53%'
        //
        value = value.Trim().TrimEnd('%');
        // Example: " 53% " becomes "53" and parses to 53; TrimEnd strips every trailing '%', so
        // "5%%" parses to 5, and NumberStyles.Float accepts the space left by "53 %".
        if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
        {
            throw new JsonException("Cannot parse value to Percentage: " + value + ". Expected a number.");
        }
            
        return result;
    }
    
    /// <summary>
    /// Scans properties in order and returns false with a default element when none matches;
    /// EnumerateObject requires an object element.
    /// </summary>
    internal static bool TryGetPropertyIgnoreCase(JsonElement element, string name, out JsonElement value)
    {
        foreach (var property in element.EnumerateObject())
        {
            if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
            {
                value = property.Value;
                return true;
            }
        }

        value = default;
        return false;
    }   
}
