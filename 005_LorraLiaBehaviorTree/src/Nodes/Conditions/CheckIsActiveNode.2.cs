/*
 * Condition node tagged "Is Active" that holds a read-only nullable IsActive state and a settable
 * IsInverted flag marked AuraProperty.
 */
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Is Active")]
public sealed class CheckIsActiveNode : ConditionNode<CheckIsActiveNodeProperties>
{
    public bool? IsActive { get; }

    [AuraProperty]
    public bool IsInverted { get; set; }
}
