/*
 * Pairs a URI string with a MonacoRange for JSON, and either one is omitted when null, the default
 * for these types.
 */
using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop;

public sealed record DefinitionLocation
{
    [JsonPropertyName("uri"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Uri { get; init; }

    [JsonPropertyName("range"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public MonacoRange? Range { get; init; }
}
