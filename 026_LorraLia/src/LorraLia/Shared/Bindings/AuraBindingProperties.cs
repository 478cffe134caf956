/*
 * Stores a serializable link from a source's property path to a target property path.
 */
using Newtonsoft.Json;
using TordaLor.Modularity;

namespace LorraLia.Shared.Bindings;

public record AuraBindingProperties : IPoeEyeConfigVersioned
{
    public string SourceId { get; set; }
    public string SourcePropertyPath { get; set; }
    public string TargetPropertyPath { get; set; }

    /// <summary>
    /// Computed and left out of JSON; true only when all three strings are non-null and non-empty.
    /// </summary>
    [JsonIgnore]
    public bool IsValid =>
        !string.IsNullOrEmpty(TargetPropertyPath) &&
        !string.IsNullOrEmpty(SourcePropertyPath) &&
        !string.IsNullOrEmpty(SourceId);

    public int Version { get; set; } = 1;
}
