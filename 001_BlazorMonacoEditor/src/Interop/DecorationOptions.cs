/*
 * Carries two optional color strings for JSON interop, and a null property is left out of the
 * written JSON.
 */
using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop;

public record DecorationOptions
{
    [JsonPropertyName("color"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Color { get; init; }
    [JsonPropertyName("darkColor"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? DarkColor { get; init; }
}
