/*
 * Stores a list of aura and folder state conditions with an operation mode, derives the sets of
 * ids those conditions reference, renames ids across them, and turns a legacy plain list of aura
 * ids into conditions.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using Newtonsoft.Json;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Modularity;

[PublicAPI]
public sealed record AuraEvaluatorProperties : AuraPropertiesBase, IHasLinkedAuraIds
{
    public AuraStateDescriptor[] Conditions { get; set; } = Array.Empty<AuraStateDescriptor>();

    public AuraEvaluatorOperationMode OperationMode { get; set; }

    /// <summary>
    /// Recomputed on every read from the conditions that have an aura or folder id; a null
    /// Conditions array gives an empty set, and JsonIgnore keeps it out of serialized output.
    /// </summary>
    [JsonIgnore]
    public IReadOnlySet<string> LinkedAuraIds => (Conditions?
        .Where(x => x.IsValid)
        .Select(x => x.AuraId)
        .ToArray() ?? Array.Empty<string>()).ToImmutableHashSet();
    
    [JsonIgnore]
    public IReadOnlySet<string> LinkedFolderIds => (Conditions?
        .Where(x => x.IsValid)
        .Select(x => x.FolderId)
        .ToArray() ?? Array.Empty<string>()).ToImmutableHashSet();
    
    /// <summary>
    /// Descriptors are edited in place, so the change shows through every holder of this array; an
    /// id matching both AuraId and FolderId is replaced in both.
    /// </summary>
    public void ReplaceId(string previousId, string newId)
    {
        var conditions = Conditions;
        if (conditions == null)
        {
            return;
        }
        for (var i = 0; i < conditions.Length; i++)
        {
            var item = conditions[i];
            if (item.AuraId == previousId)
            {
                item.AuraId = newId;
            }
            if (item.FolderId == previousId)
            {
                item.FolderId = newId;
            }
        }
    }

    public override int Version { get; set; } = 1;

    public static AuraEvaluatorProperties FromObsoleteAuraIds(string[] auraIds, AuraEvaluatorOperationMode operationMode) => FromObsoleteAuraIds(null, auraIds, operationMode);

    public static AuraEvaluatorProperties FromObsoleteAuraIds(AuraEvaluatorProperties instance, string[] auraIds, AuraEvaluatorOperationMode operationMode)
    {
        // When ids are given, the passed instance is ignored: ["a","b"] becomes two conditions,
        // each with that AuraId and IsActive set to true.
        if (auraIds != null && auraIds.Any())
        {
            return new AuraEvaluatorProperties
            {
                Conditions = auraIds.EmptyIfNull().Select(x => new AuraStateDescriptor
                    {
                        AuraId = x, 
                        IsActive = true
                    })
                    .ToArray(),
                OperationMode = operationMode, 
            };
        }

        return instance is not null 
            ? instance 
            : new AuraEvaluatorProperties { OperationMode = operationMode };
    }
}
