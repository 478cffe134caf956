/*
 * Holds two optional flags that are written to JSON under camelCase names.
 */
using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop;

public sealed record EditorCommentsOptions
{
    /// <summary>
    /// The default of bool? is null, so false is still written and only an unset flag is dropped.
    /// </summary>
    [JsonPropertyName("insertSpace"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? InsertSpace { get; set; }
    [JsonPropertyName("ignoreEmptyLines"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? IgnoreEmptyLines { get; set; }
}
