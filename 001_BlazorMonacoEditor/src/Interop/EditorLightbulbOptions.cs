using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop;

/// <summary>
/// Configuration options for editor lightbulb
/// </summary>
public sealed record EditorLightbulbOptions
{
    /// <summary>
    /// Enable the lightbulb code action
    /// </summary>
    [JsonPropertyName("enabled"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? Enabled { get; set; }

    /// <summary>
    /// Null leaves the whole experimental object out of the JSON.
    /// </summary>
    [JsonPropertyName("experimental"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public ExperimentalLightbulbOptions? Experimental { get; set; }
}
