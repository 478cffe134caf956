/*
 * Contract for the editable settings of an aura action.
 */
using Newtonsoft.Json;

namespace LorraLia.Shared.Actions;

public interface IAuraActionProperties : IAuraProperties
{
    /// <summary>
    /// Json.NET reads and writes this under the key IsDisabled, not IsIgnored.
    /// </summary>
    [JsonProperty("IsDisabled")]
    public bool IsIgnored { get; set; }

    bool IsMinimized { get; set; }

    string Name { get; set; }

    string Description { get; set; }
}
