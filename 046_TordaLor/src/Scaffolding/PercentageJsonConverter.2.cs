/*
 * Reads a Percentage from JSON written as a number, as a string such as "42.5%", or as an object
 * holding a Value property matched without regard to case, and writes it back as a bare number.
 * String input passes through ParsePercentage. Object input is buffered into a JsonDocument and
 * searched with TryGetPropertyIgnoreCase. Every unsupported shape raises JsonException.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TordaLor.Scaffolding;

internal sealed class PercentageJsonConverter : JsonConverter<Percentage>
{
    public override Percentage Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.Number:
                // Single is tried first; the double read is a fallback, narrowed to float by the
                // cast.
                if (reader.TryGetSingle(out var percentageFloat))
                {
                    return new Percentage(percentageFloat);
                }
                
                if (reader.TryGetDouble(out var percentageDouble))
                {
                    return new Percentage((float) percentageDouble);
                }
                
                throw new JsonException($"Invalid {nameof(Percentage)} double value. Unknown format, cannot parse");
            case JsonTokenType.String:
                return new Percentage(ParsePercentage(reader.GetString()));
            case JsonTokenType.StartObject:
            {
                // ParseValue consumes the whole object and leaves the reader on its closing token,
                // which the converter contract requires; the using releases the document's pooled
                // memory.
                using var jsonDocument = JsonDocument.ParseValue(ref reader);
                var root = jsonDocument.RootElement;
                if (root.ValueKind != JsonValueKind.Object)
                {
                    throw new JsonException($"Invalid {nameof(Percentage)} object value");
                }

                if (!TryGetPropertyIgnoreCase(root, nameof(Percentage.Value), out var jsonValue))
                {
                    throw new JsonException($"Invalid {nameof(Percentage)} object value, missing required property '{nameof(Percentage.Value)}'");
                }

                switch (jsonValue.ValueKind)
                {
                    case JsonValueKind.Number:
                        if (jsonValue.TryGetSingle(out var jsonPercentageFloat))
                        {
                            return new Percentage(jsonPercentageFloat);
                        }

                        if (jsonValue.TryGetDouble(out var jsonPercentageDouble))
                        {
                            return new Percentage((float) jsonPercentageDouble);
                        }
                        
                        throw new JsonException($"Invalid {nameof(Percentage)} object value");
                    case JsonValueKind.String:
                        return new Percentage(ParsePercentage(jsonValue.GetString()));
                    // Booleans, nulls, arrays and nested objects under Value are rejected.
                    default:
                        throw new JsonException($"Invalid {nameof(Percentage)} object value");
                }
            }
            default:
                throw new JsonException($"Invalid {nameof(Percentage)} token type");
        }
    }

    public override void Write(Utf8JsonWriter writer, Percentage value, JsonSerializerOptions options)
    {
        // Only the number is written, so output read back goes through the Number branch.
        writer.WriteNumberValue(value.Value);
    }

    internal static float ParsePercentage(string input)
    {
        if (input is null)
        {
            throw new JsonException("Percentage value cannot be null");
        }

        // Whitespace and every trailing '%' are removed, but the value is not scaled: " 42.5% "
        // gives 42.5, the same as the number 42.5.
        input = input.Trim().TrimEnd('%');

        // Invariant culture fixes '.' as the decimal point and NumberStyles.Float allows no
        // thousands separator, so "1,5" fails while "1.5e1" gives 15.
        if (float.TryParse(input, NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
        {
            return result;
        }
        
        throw new JsonException($"Cannot parse percentage from value: '{input}' with float.TryParse");
    }

    internal static bool TryGetPropertyIgnoreCase(JsonElement json, string propertyName, out JsonElement property)
    {
        // Returns the first property whose name matches, so when both "value" and "Value" are
        // present the earlier one in the document wins.
        using var enumerator = json.EnumerateObject();
        while (enumerator.MoveNext())
        {
            var current = enumerator.Current;
            if (!string.Equals(current.Name, propertyName, StringComparison.OrdinalIgnoreCase))
                continue;
            
            property = current.Value;
            return true;
        }

        property = default;
        return false;
    }
}
