/*
 * Settings for an action that waits on an aura condition, described by nested evaluator
 * properties, with a timeout of ten seconds by default. Linked aura and folder ids, and id
 * replacement, are passed straight through to EvaluatorProperties, so the action exposes the
 * evaluator's links as its own.
 */
using System;
using System.Collections.Generic;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.Serializing;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Modularity;
using Newtonsoft.Json;

namespace LorraLia.DefaultAuras.Actions.WaitForAura;

public sealed record WaitForAuraActionProperties : AuraActionPropertiesBase, IHasLinkedAuraIds, IEquatable<WaitForAuraActionProperties>
{
    /// <summary>
    /// Starts as a fresh instance so the forwarding members have an object to read.
    /// </summary>
    public AuraEvaluatorProperties EvaluatorProperties { get; set; } = new();

    public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Forwarded from the evaluator properties; it is also excluded from JSON.
    /// </summary>
    [JsonIgnore]
    public IReadOnlyList<string> LinkedAuraIds => EvaluatorProperties.LinkedAuraIds;
    

    [JsonIgnore]
    public IReadOnlyList<string> LinkedFolderIds => EvaluatorProperties.LinkedFolderIds;

    public void ReplaceId(string previousId, string newId)
    {
        EvaluatorProperties.ReplaceId(previousId, newId);
    }

    public override int Version { get; set; } = SwitchActionsVersion.ActionsOverhaulVersion;

    public override string ToString()
    {
        return string.IsNullOrEmpty(Comment)
            ? $"{EvaluatorProperties}"
            : $"{Comment}";
    }
}
