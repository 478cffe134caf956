/*
 * Converts Percentage to and from JSON for Newtonsoft.Json. Reading accepts three shapes: a bare
 * number, a numeric string that may end in percent signs, or an object holding one
 * case-insensitively named property with either of those forms. Writing always emits a bare
 * number, so whichever shape was read, it round-trips back as a plain number.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TordaLor.Scaffolding;

internal sealed class PercentageJsonNetConverter : JsonConverter<Percentage>
{
    public override Percentage ReadJson(
        JsonReader reader,
        Type objectType,
        Percentage existingValue,
        bool hasExistingValue,
        JsonSerializer serializer)
    {
        // Convert.ToSingle with the invariant culture turns the boxed numeric token into a float.
        if (reader.TokenType == JsonToken.Float || reader.TokenType == JsonToken.Integer)
            return new Percentage(Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture));

        if (reader.TokenType == JsonToken.String)
        {
            var value = (string)reader.Value;
            return new Percentage(ParsePercentage(value));
        }

        if (reader.TokenType == JsonToken.StartObject)
        {
            // JObject.Load consumes the entire object and leaves the reader on its closing token,
            // which lets the serializer continue with the next token afterwards.
            var jObject = JObject.Load(reader);
            var jProperty = jObject.Property(ResourceStrings.GetString(31565), StringComparison.OrdinalIgnoreCase);

            if (jProperty == null)
                throw new JsonSerializationException(ResourceStrings.GetString(31708));

            if (jProperty.Value.Type == JTokenType.Float || jProperty.Value.Type == JTokenType.Integer)
                return new Percentage(jProperty.Value.ToObject<float>());

            if (jProperty.Value.Type == JTokenType.String)
            {
                var value = jProperty.Value.Value<string>();
                return new Percentage(ParsePercentage(value));
            }

            throw new JsonSerializationException(ResourceStrings.GetString(31756));
        }

        throw new JsonSerializationException(ResourceStrings.GetString(31817));
    }

    public override void WriteJson(JsonWriter writer, Percentage value, JsonSerializer serializer)
    {
        writer.WriteValue(value.Value);
    }

    internal static float ParsePercentage(string text)
    {
        if (text == null)
            throw new JsonSerializationException(ResourceStrings.GetString(32133));

        // For example, " 12.5% " trims to "12.5%" and then to "12.5", which parses to 12.5. The
        // value is not divided by 100, and every trailing percent sign is stripped, so "5%%"
        // yields 5.
        text = text.Trim().TrimEnd('%');
        float result;
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            return result;

        throw new JsonSerializationException(ResourceStrings.GetString(32243) + text + ResourceStrings.GetString(1425));
    }
}
