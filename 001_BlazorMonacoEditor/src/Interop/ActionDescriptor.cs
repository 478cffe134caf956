namespace BlazorMonacoEditor.Interop;

using System.Text.Json.Serialization;

/// <summary>
/// Represents an action that can be executed by the editor.
/// </summary>
public sealed record ActionDescriptor
{
    /// <summary>
    /// An unique identifier of the contributed action.
    /// </summary>
    [JsonPropertyName("id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Id
    {
        // When Id is null, the "id" member is left out of the JSON; any non-null value is written.
        get;
        set;
    }

    /// <summary>
    /// A label of the action that will be presented to the user.
    /// </summary>
    [JsonPropertyName("label")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Label
    {
        get;
        set;
    }

    /// <summary>
    /// An optional array of keybindings for the action.
    /// </summary>
    [JsonPropertyName("keybindings")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int[]? Keybindings
    {
        // An empty array is not the default value, so it is still serialized; leave this null to
        // omit the member.
        get;
        set;
    }

    /// <summary>
    /// A precondition for this action.
    /// </summary>
    [JsonPropertyName("precondition")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Precondition
    {
        get;
        set;
    }

    /// <summary>
    /// A rule to evaluate on top of the precondition in order to dispatch the keybindings.
    /// </summary>
    [JsonPropertyName("keybindingContext")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? KeybindingContext
    {
        get;
        set;
    }

    /// <summary>
    /// The context menu group the action appears in.
    /// </summary>
    [JsonPropertyName("contextMenuGroupId")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? ContextMenuGroupId
    {
        get;
        set;
    }

    /// <summary>
    /// Control the order in the context menu group.
    /// </summary>
    [JsonPropertyName("contextMenuOrder")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public double? ContextMenuOrder
    {
        // The default for double? is null, not 0, so an explicit 0 is still written.
        get;
        set;
    }
}
