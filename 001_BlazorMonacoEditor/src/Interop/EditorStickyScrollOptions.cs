using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop
{
    /// <summary>
    /// Immutable record with init-only properties and value equality, so two instances with the
    /// same settings compare equal and a change needs a 'with' copy. Null properties are left out
    /// of the JSON, while an explicit false or 0 is still sent.
    /// </summary>
    public sealed record EditorStickyScrollOptions
    {
        /// <summary>
        /// Enable the sticky scroll
        /// </summary>
        [JsonPropertyName("enabled"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public bool? Enabled { get; init; } = default!;

        /// <summary>
        /// Maximum number of sticky lines to show
        /// </summary>
        [JsonPropertyName("maxLineCount"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public int? MaxLineCount { get; init; } = default!;

        /// <summary>
        /// Model to choose for sticky scroll by default
        /// </summary>
        [JsonPropertyName("defaultModel"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public string DefaultModel { get; init; } = default!;

        /// <summary>
        /// Define whether to scroll sticky scroll with editor horizontal scrollbar
        /// </summary>
        [JsonPropertyName("scrollWithEditor"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public bool? ScrollWithEditor { get; init; } = default!;
    }
}
