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

    /// <summary>
    /// Version of the stored shape that this build writes and expects.
    /// </summary>
    public const int CurrentVersion = 1;

    public int Version { get; set; }

    /// <summary>
    /// Where the tree was read from: the file, and the folder of the aura tree (the folder of Source when not set).
    /// </summary>
    [JsonIgnore]
    public string Source { get; set; }

    [JsonIgnore]
    public string SourceFileOrFolder { get; set; }
}
