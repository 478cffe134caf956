namespace BlazorMonacoEditor;

using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// Id of one editor instance on the page; travels to and from the editor script as a plain string.
/// </summary>
[JsonConverter(typeof(MonacoEditorIdJsonConverter))]
public readonly record struct MonacoEditorId(string Value)
{
    public override string ToString() => Value ?? string.Empty;

    public sealed class MonacoEditorIdJsonConverter : JsonConverter<MonacoEditorId>
    {
        public override MonacoEditorId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            => new MonacoEditorId(reader.GetString() ?? string.Empty);

        public override void Write(Utf8JsonWriter writer, MonacoEditorId value, JsonSerializerOptions options)
            => writer.WriteStringValue(value.Value);
    }
}
