using System;
using LorraLia.Shared.Services;
using Newtonsoft.Json;

namespace LorraLia.Shared.Scaffolding;

/// <summary>
/// Stores a WindowMatchExpression as its plain text; older configs that kept it as an object with a
/// Title are read as well.
/// </summary>
public sealed class WindowMatchExpressionConverter : JsonConverter<WindowMatchExpression>
{
    public override void WriteJson(JsonWriter writer, WindowMatchExpression value, JsonSerializer serializer)
    {
        writer.WriteValue(value.Expression);
    }

    public override WindowMatchExpression ReadJson(JsonReader reader, Type objectType, WindowMatchExpression existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        return reader.TokenType switch
        {
            JsonToken.Null => WindowMatchExpression.Empty,
            JsonToken.String => WindowMatchExpression.FromExpression((string)reader.Value),
            JsonToken.StartObject => WindowMatchExpression.FromExpression(Newtonsoft.Json.Linq.JObject.Load(reader).Value<string>("Title")),
            _ => throw new JsonSerializationException($"Unexpected token {reader.TokenType} for {nameof(WindowMatchExpression)}"),
        };
    }
}
