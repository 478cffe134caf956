using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop;

/// <summary>
/// Quick-suggestion mode for one kind of text. The zero value means "not set" and is left out of the JSON.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<QuickSuggestionsValue>))]
public enum QuickSuggestionsValue
{
    [JsonStringEnumMemberName("on")]
    On = 1,

    [JsonStringEnumMemberName("inline")]
    Inline = 2,

    [JsonStringEnumMemberName("off")]
    Off = 3
}
