/*
 * Stores a list of aura state conditions plus an operation mode, and derives from those conditions
 * the distinct aura, folder and item ids they refer to. Ids inside the conditions can be rewritten
 * in place, and a legacy list of aura ids can be turned into conditions. Every assignment to
 * Version hands the record to VersionConfigurator.Translate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using Newtonsoft.Json;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Modularity;

public sealed record AuraEvaluatorProperties : AuraPropertiesBase, IHasLinkedAuraIds, IEquatable<AuraEvaluatorProperties>
{
    public AuraStateDescriptor[] Conditions { get; set; }

    public AuraEvaluatorOperationMode OperationMode { get; set; }

    [JsonIgnore]
    public IReadOnlyList<string> LinkedAuraIds => GetLinkedIds(x => x.AuraId);

    [JsonIgnore]
    public IReadOnlyList<string> LinkedFolderIds => GetLinkedIds(x => x.FolderId);

    [JsonIgnore]
    public IReadOnlyList<string> LinkedItemIds => GetLinkedIds(x => x.ItemId);

    /// <summary>
    /// Recomputed on every access. A null Conditions counts as empty, null or empty ids are
    /// dropped, and duplicates are removed keeping first-seen order, so AuraIds "a", "", "a", "b"
    /// give ["a", "b"].
    /// </summary>
    private IReadOnlyList<string> GetLinkedIds(Func<AuraStateDescriptor, string> selector) =>
        (Conditions ?? Array.Empty<AuraStateDescriptor>()).Select(selector).Where(x => !string.IsNullOrEmpty(x)).Distinct().ToArray();

    public void ReplaceId(string previousId, string newId)
    {
        foreach (var condition in Conditions)
        {
            condition.ReplaceId(previousId, newId);
        }
    }

    private int version;

    public override int Version
    {
        get => version;
        set
        {
            // The field is stored before Translate is called, so the record already carries the
            // new value when it is passed in.
            version = value;
            VersionConfigurator.Translate(this);
        }
    }

    /// <summary>
    /// Turns a legacy list of ids into conditions, each expecting an active aura.
    /// </summary>
    public static AuraEvaluatorProperties FromObsoleteAuraIds(string[] auraIds, AuraEvaluatorOperationMode operationMode)
    {
        return FromObsoleteAuraIds(new(), auraIds, operationMode);
    }

    public static AuraEvaluatorProperties FromObsoleteAuraIds(
        AuraEvaluatorProperties instance,
        string[] auraIds,
        AuraEvaluatorOperationMode operationMode)
    {
        instance.OperationMode = operationMode;
        // Blank ids are dropped, so ["a", " ", "b"] yields two conditions, each with IsActive set
        // to true.
        instance.Conditions = auraIds
            .EmptyIfNull()
            .Where(x => !string.IsNullOrWhiteSpace(x))
            .ExceptNullOrWhitespaces()
            .Select(x => new AuraStateDescriptor
            {
                AuraId = x,
                IsActive = true
            })
            .ToArray();
        return instance;
    }
}
