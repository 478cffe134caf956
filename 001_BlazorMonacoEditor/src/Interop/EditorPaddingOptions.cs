using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop
{
    /// <summary>
    /// Only null values are left out of the JSON; the default of int? is null, so an explicit 0 is
    /// still sent.
    /// </summary>
    public class EditorPaddingOptions
    {
        /// <summary>
        /// The padding from the top of the editor (default: `0`)
        /// </summary>
        [JsonPropertyName("top"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int? Top { get; set; } = default!;

        /// <summary>
        /// The padding from the bottom of the editor (default: `0`)
        /// </summary>
        [JsonPropertyName("bottom"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int? Bottom { get; set; } = default!;
    }
}
