using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop
{
    /// <summary>
    /// This record has a settable property, so instances can change after creation.
    /// </summary>
    public sealed record ExperimentalLightbulbOptions
    {
        /// <summary>
        /// Shows the Lightbulb in the editor, when the AI fix is available
        /// </summary>
        [JsonPropertyName("showAiIcon"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public string ShowAiIcon { get; set; } = default!;
    }
}
