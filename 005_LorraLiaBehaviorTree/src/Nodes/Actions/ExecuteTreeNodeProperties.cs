/*
 * Settings record for an action node that holds aura evaluator settings, one instance for each
 * record.
 */
#pragma warning disable CS8669

using System;
using LorraLia.Shared.Modularity;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Actions;

public sealed record ExecuteTreeNodeProperties : BTActionNodePropertiesBase, IEquatable<ExecuteTreeNodeProperties>
{
    /// <summary>
    /// Created fresh, so a new record never holds null here.
    /// </summary>
    public AuraEvaluatorProperties EvaluatorProperties { get; set; } = new();

    /// <summary>
    /// Reads and writes the base value unchanged.
    /// </summary>
    public override int Version
    {
        get => base.Version;
        set => base.Version = value;
    }
}
