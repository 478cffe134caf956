using LorraLia.UI.Core.Models;
using Newtonsoft.Json;
using TordaLor.Modularity;

namespace LorraLia.UI.Prism.Modularity;

/// <summary>
/// Saved aura tree: its items keyed by id. A tree without items is not valid.
/// </summary>
public sealed record AuraTreeConfig : IPoeEyeConfigVersioned
{
    public IDictionary<EyeItemId, EyeItemPropertiesSlim> AuraList { get; set; } = new Dictionary<EyeItemId, EyeItemPropertiesSlim>();

    [JsonIgnore]
    public bool IsValid => AuraList is { Count: > 0 };

    public int Version { get; set; }
}
