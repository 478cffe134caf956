/*
 * Properties record for an action node that stores a single NodeStatus and overrides Version from
 * BTActionNodePropertiesBase.
 */
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Actions;

public sealed record FixedStatusNodeProperties : BTActionNodePropertiesBase
{
    public NodeStatus Status { get; set; }

    public override int Version { get; set; }
}
