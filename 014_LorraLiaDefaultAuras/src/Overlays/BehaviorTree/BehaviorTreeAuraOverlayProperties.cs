/*
 * Display settings for a behavior-tree overlay: evaluator properties, the node to show, and zoom
 * and background toggles that both default to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TordaLor;
using TordaLor.Scaffolding;
using TordaLor.Serializing;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Overlays;
using Newtonsoft.Json;

namespace LorraLia.DefaultAuras.Overlays.BehaviorTree;

public sealed record BehaviorTreeAuraOverlayProperties : AuraOverlayPropertiesBase, IEquatable<BehaviorTreeAuraOverlayProperties>
{
    public AuraEvaluatorProperties EvaluatorProperties { get; set; }

    [Obsolete("Replaced with Links")]
    public string BehaviorTreeId { get; set; }
    
    public string BehaviorTreeNodeId { get; set; }

    public bool AutoZoom { get; set; } = true;
    
    public bool ShowBackground { get; set; } = true;

    [JsonIgnore]
    public IReadOnlyList<string> LinkedAuraIds { get; }

    [JsonIgnore]
    public IReadOnlyList<string> LinkedFolderIds { get; }

    /// <summary>
    /// Uses the overlay version constant inherited from the overlay base, not the action version
    /// constant.
    /// </summary>
    public override int Version { get; set; } = AuraOverlayOverhaulVersion;

    public override string ToString()
    {
        // Join receives a single string here, so the label is just Behavior tree of followed by
        // the node id.
        return $"Behavior tree of {string.Join("; ", BehaviorTreeNodeId)}";
    }
}
