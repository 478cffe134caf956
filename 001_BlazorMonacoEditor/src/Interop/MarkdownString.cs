using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop;

/// <summary>
/// Markdown text shown by the editor (hovers, hints, signature documentation).
/// </summary>
public sealed record MarkdownString
{
    [JsonPropertyName("value"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string Value { get; init; }
}
