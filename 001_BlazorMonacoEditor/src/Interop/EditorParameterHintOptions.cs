using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop
{
    /// <summary>
    /// Null properties are left out of the JSON. An explicit false is still written, because for
    /// bool? only null counts as the default.
    /// </summary>
    public class EditorParameterHintOptions
    {
        /// <summary>
        /// Whether the parameter hints (if enabled) should popup as the user enters code (default = true)
        /// </summary>
        [JsonPropertyName("enabled"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public bool? Enabled { get; set; } = default!;

        /// <summary>
        /// Whether consecutively hitting the suggestions up and down arrows also causes parameter hints to cycle through the list (default = false)
        /// </summary>
        [JsonPropertyName("cycle"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public bool? Cycle { get; set; } = default!;
    }
}
