/*
 * Converts Percentage to and from JSON for System.Text.Json. It mirrors the Newtonsoft converter's
 * accepted shapes: a number, a numeric string with optional trailing percent signs, or an object
 * whose value property is found by a case-insensitive scan. Object input is buffered into a
 * JsonDocument that is disposed once the value has been extracted. Output is always a bare number.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TordaLor.Scaffolding;

internal sealed class PercentageSystemTextJsonConverter : JsonConverter<Percentage>
{
    public override Percentage Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
      if (reader.TokenType == JsonTokenType.Number)
        {
            if (reader.TryGetSingle(out var result))
                return new Percentage(result);
            // This is the fallback when TryGetSingle fails. Narrowing a double that lies outside
            // float range produces infinity rather than an error.
            if (reader.TryGetDouble(out var doubleResult))
                return new Percentage((float)doubleResult);
            throw new JsonException(ResourceStrings.GetString(3063));
        }

        if (reader.TokenType == JsonTokenType.String)
        {
            var value = reader.GetString();
            return new Percentage(ParsePercentage(value));
        }

        if (reader.TokenType == JsonTokenType.StartObject)
        {
            // ParseValue reads the whole object and moves the reader to its end, which the
            // converter must do before returning. The document uses pooled memory, so it is
            // released in the finally block.
            var jsonDocument = JsonDocument.ParseValue(ref reader);
            try
            {
                var rootElement = jsonDocument.RootElement;
                if (rootElement.ValueKind != JsonValueKind.Object)
                    throw new JsonException(ResourceStrings.GetString(3114));

                if (!TryGetProperty(rootElement, ResourceStrings.GetString(3278), out var valueElement))
                    throw new JsonException(ResourceStrings.GetString(3335));

                var valueKind = valueElement.ValueKind;
                if (valueKind == JsonValueKind.Number)
                {
                    // The float is copied out of the element before the finally block disposes the
                    // document that backs it.
                    if (valueElement.TryGetSingle(out var result))
                        return new Percentage(result);
                    if (valueElement.TryGetDouble(out var doubleResult))
                        return new Percentage((float)doubleResult);
                    throw new JsonException(ResourceStrings.GetString(3401));
                }

                if (valueKind == JsonValueKind.String)
                {
                    var text = valueElement.GetString();
                    return new Percentage(ParsePercentage(text));
                }

                throw new JsonException(ResourceStrings.GetString(3401));
            }
            finally
            {
                jsonDocument?.Dispose();
            }
        }

        throw new JsonException(ResourceStrings.GetString(3470));
    }

    public override void Write(Utf8JsonWriter writer, Percentage value, JsonSerializerOptions options)
    {
        // Writes only the numeric value, so object and string inputs come back out as plain
        // numbers.
        writer.WriteNumberValue(value.Value);
    }

    internal static float ParsePercentage(string text)
    {
        if (text == null)
            throw new JsonException(ResourceStrings.GetString(4939));

        // Works like the Newtonsoft version: " 40 %" trims to "40 %", then to "40 ", and
        // NumberStyles.Float accepts trailing whitespace, so it parses to 40. Thousands separators
        // are not allowed, so "1,000" is rejected.
        text = text.Trim().TrimEnd('%');
        float result;
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            return result;

        throw new JsonException(ResourceStrings.GetString(5034) + text + ResourceStrings.GetString(5008));
    }

    /// <summary>
    /// Scans the properties one by one so that the name match is case-insensitive, which
    /// JsonElement's own property lookup is not. If several properties differ only in case, the
    /// first one in document order wins. EnumerateObject requires element to be a JSON object.
    /// </summary>
    internal static bool TryGetProperty(JsonElement element, string propertyName, out JsonElement value)
    {
        using (var enumerator = element.EnumerateObject().GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var jsonProperty = enumerator.Current;
                if (!string.Equals(jsonProperty.Name, propertyName, StringComparison.OrdinalIgnoreCase))
                    continue;
                value = jsonProperty.Value;
                return true;
            }
        }
        // On failure, value is set to the default JsonElement, whose ValueKind is Undefined.
        // Callers should rely on the return value.
        value = default(JsonElement);
        return false;
    }
}
