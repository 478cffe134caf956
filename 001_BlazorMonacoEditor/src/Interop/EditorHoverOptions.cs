using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop;

/// <summary>
/// Configuration options for editor hover
/// </summary>
public sealed record EditorHoverOptions
{
    /// <summary>
    /// Enable the hover
    /// </summary>
    [JsonPropertyName("enabled"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? Enabled { get; set; }

    /// <summary>
    /// Null leaves the delay out; an explicit 0 is still written, because the default of int? is
    /// null.
    /// </summary>
    [JsonPropertyName("delay"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int? Delay { get; set; }

    /// <summary>
    /// Is the hover sticky
    /// </summary>
    [JsonPropertyName("sticky"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? Sticky { get; set; }

    /// <summary>
    /// Same rule as Delay: only null is omitted.
    /// </summary>
    [JsonPropertyName("hidingDelay"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int? HidingDelay { get; set; }

    /// <summary>
    /// Force the hover always to be above
    /// </summary>
    [JsonPropertyName("above"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? Above { get; set; }
}
