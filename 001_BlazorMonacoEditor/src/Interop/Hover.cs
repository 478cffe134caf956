using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop;

/// <summary>
/// The hover provider interface defines the contract between extensions and
/// the <a href="https://code.visualstudio.com/docs/editor/intellisense">hover-feature</a> of monaco.
/// </summary>
public class Hover {
    /// <summary>
    /// An instance of <see cref="Hover"/> with no values.
    /// </summary>
    public static readonly Hover Empty = new();

    /// <summary>
    /// The contents of this hover.
    /// </summary>
    [JsonPropertyName("contents")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public IReadOnlyList<MarkdownString> Contents { get; set; }

    /// <summary>
    /// The range to which this hover applies. When missing, the editor will use the range at the current position or the
    /// current position itself.
    /// </summary>
    [JsonPropertyName("range")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public MonacoRange? Range { get; set; }
}
