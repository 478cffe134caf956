/*
 * Overlay aura properties with archive and load flags and a shared default instance.
 */
using Newtonsoft.Json;

namespace LorraLia.UI.Core.Models;

public sealed record OverlayAuraProperties : AuraModelProperties
{
    public static readonly OverlayAuraProperties Default = new();

    public bool IsArchived { get; set; }

    /// <summary>
    /// Serialized under the JSON name "IsEnabled".
    /// </summary>
    [JsonProperty("IsEnabled")]
    public bool IsLoaded { get; set; }

    public override string ToString()
    {
        // A null trigger list shows as 0.
        return $"Overlay {Name} ({Path}), version {Version}, archived {IsArchived}, loaded {IsLoaded}, trigger(s) {TriggerProperties?.Length ?? 0}";
    }
}
