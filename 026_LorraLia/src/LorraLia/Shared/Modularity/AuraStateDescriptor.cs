/*
 * One condition that points at an aura or a folder by id, with optional nullable state checks; it
 * is valid once either id is set.
 */
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using Newtonsoft.Json;

namespace LorraLia.Shared.Modularity;

public sealed record AuraStateDescriptor
{
    public string AuraId { get; set; }

    public string FolderId { get; set; }

    public AuraEvaluatorConditionType? Condition { get; set; }

    public bool? IsActive { get; set; }

    public bool? IsLoaded { get; set; }

    /// <summary>
    /// Null and "" both count as unset for either id.
    /// </summary>
    [JsonIgnore]
    public bool IsEmpty => string.IsNullOrEmpty(AuraId) && string.IsNullOrEmpty(FolderId);

    [JsonIgnore]
    public bool IsValid => !IsEmpty;
}
