#pragma warning disable CS8669

using System;
using LorraLia.DefaultAuras.Actions.ExecuteAura;
using LorraLia.Shared.Modularity;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Actions;

/// <summary>
/// Settings for running an aura. The defaults give a fresh evaluator and the Ordered strategy, so a
/// new record never holds null here.
/// </summary>
public sealed record ExecuteAuraNodeProperties : BTActionNodePropertiesBase, IEquatable<ExecuteAuraNodeProperties>
{
    public AuraEvaluatorProperties EvaluatorProperties { get; set; } = new();
    
    public ExecuteAuraStrategy Strategy { get; set; } = ExecuteAuraStrategy.Ordered;

    public override int Version
    {
        get => base.Version;
        set => base.Version = value;
    }
}
