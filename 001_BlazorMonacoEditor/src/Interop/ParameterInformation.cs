using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop
{
    /// <summary>
    /// Represents a parameter of a callable-signature.
    /// </summary>
    public sealed record ParameterInformation
    {
        /// <summary>
        /// The label of this parameter. Will be shown in the UI.
        /// </summary>
        [JsonPropertyName("label")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string Label { get; set; } = null!;

        /// <summary>
        /// The human-readable doc-comment of this parameter.
        /// </summary>
        [JsonPropertyName("documentation")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public MarkdownString Documentation { get; set; } = null!;
    }
}
