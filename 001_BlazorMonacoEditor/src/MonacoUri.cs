namespace BlazorMonacoEditor;

using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// Uri of an editor text model as the editor script names it; travels as a plain string.
/// </summary>
[JsonConverter(typeof(MonacoUriJsonConverter))]
public readonly record struct MonacoUri(string Value)
{
    public override string ToString() => Value ?? string.Empty;

    public sealed class MonacoUriJsonConverter : JsonConverter<MonacoUri>
    {
        public override MonacoUri Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            => new MonacoUri(reader.GetString() ?? string.Empty);

        public override void Write(Utf8JsonWriter writer, MonacoUri value, JsonSerializerOptions options)
            => writer.WriteStringValue(value.Value);
    }
}
