using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop
{
    /// <summary>
    /// Represents the signature of something callable. A signature can have a label, like a function-name, a doc-comment, and
    /// a set of parameters.
    /// </summary>
    public sealed record SignatureInformation
    {
        /// <summary>
        /// The label of this signature. Will be shown in
        /// the UI.
        /// </summary>
        [JsonPropertyName("label")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string Label { get; set; } = null!;

        /// <summary>
        /// The human-readable doc-comment of this signature. Will be shown
        /// in the UI but can be omitted.
        /// </summary>
        [JsonPropertyName("documentation")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public MarkdownString Documentation { get; set; } = null!;

        /// <summary>
        /// The parameters of this signature.
        /// </summary>
        [JsonPropertyName("parameters")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public List<ParameterInformation> Parameters { get; set; } = null!;

        /// <summary>
        /// Index of the active parameter.
        ///
        /// If provided, this is used in place of `SignatureHelp.activeParameter`.
        /// </summary>
        [JsonPropertyName("activeParameter")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int ActiveParameter { get; set; }
    }
}
