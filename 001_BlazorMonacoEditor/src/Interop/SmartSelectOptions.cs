/*
 * Holds two optional smart-select switches, written to JSON under camelCase names, and each is
 * left out of the output while it is null.
 */
using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop;

public sealed record SmartSelectOptions
{
    /// <summary>
    /// A null value counts as the default and is skipped when writing, but an explicit false is
    /// still written.
    /// </summary>
    [JsonPropertyName("selectLeadingAndTrailingWhitespace")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? SelectLeadingAndTrailingWhitespace { get; init; }

    [JsonPropertyName("selectSubwords")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? SelectSubwords { get; init; }
}
