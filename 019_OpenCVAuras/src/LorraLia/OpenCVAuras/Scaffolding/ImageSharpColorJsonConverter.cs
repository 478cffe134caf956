using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SixLabors.ImageSharp;

namespace LorraLia.OpenCVAuras.Scaffolding;

/// <summary>
/// Saves an ImageSharp Color (which has no public properties) as its hex text; files written before, which hold
/// {} for it, read as the default colour they gave then.
/// </summary>
public sealed class ImageSharpColorJsonConverter : JsonConverter<Color>
{
    public override void WriteJson(JsonWriter writer, Color value, JsonSerializer serializer)
    {
        writer.WriteValue(value.ToHex());
    }

    public override Color ReadJson(JsonReader reader, Type objectType, Color existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.String)
        {
            return Color.ParseHex((string)reader.Value);
        }

        JToken.Load(reader);
        return default;
    }
}
