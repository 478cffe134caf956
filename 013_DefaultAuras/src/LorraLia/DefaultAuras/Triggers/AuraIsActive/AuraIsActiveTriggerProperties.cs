/*
 * Settings for a trigger based on whether linked auras are active. Current data lives in
 * EvaluatorProperties, whose aura and folder id lists are exposed through IHasLinkedAuraIds. The
 * obsolete AuraIds and OperationMode fields remain, but they take no part in equality, hashing or
 * ToString.
 */
#nullable enable
using System;
using System.Collections.Generic;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Triggers;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PropertyChanged;

namespace LorraLia.DefaultAuras.Triggers.AuraIsActive;

[AddINotifyPropertyChangedInterface]
[PublicAPI]
public sealed record AuraIsActiveTriggerProperties : AuraTriggerPropertiesBase, IEquatable<AuraIsActiveTriggerProperties>, IHasLinkedAuraIds
{
    [Obsolete("Replaced with EvaluatorProperties")]
    public string[] AuraIds { get; set; } = new string[0];

    [Obsolete("Replaced with EvaluatorProperties")]
    public AuraIsActiveOperationMode OperationMode { get; set; }
    
    public AuraEvaluatorProperties EvaluatorProperties { get; set; } = new();

    /// <summary>
    /// Not serialized, since it only mirrors EvaluatorProperties, which is written in its own
    /// right.
    /// </summary>
    [JsonIgnore]
    public IReadOnlyList<string> LinkedAuraIds => EvaluatorProperties.AuraIds;
    
    [JsonIgnore]
    public IReadOnlyList<string> LinkedFolderIds => EvaluatorProperties.FolderIds;
    
    /// <summary>
    /// Delegates id replacement to EvaluatorProperties, so LinkedAuraIds and LinkedFolderIds
    /// reflect the change at once.
    /// </summary>
    public void ReplaceId(string previousId, string newId)
    {
        EvaluatorProperties.ReplaceId(previousId, newId);
    }
    
    public override int Version { get; set; } = 20230211;
    
    public override string ToString()
    {
        return $"IsActive({string.Join(", ", EvaluatorProperties.AuraIds)})";
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(EvaluatorProperties, Version);
    }

    public bool Equals(AuraIsActiveTriggerProperties? other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Equality rests on the Equals of EvaluatorProperties together with Version, matching what
        // GetHashCode combines.
        return EvaluatorProperties.Equals(other.EvaluatorProperties) && Version == other.Version;
    }
}
