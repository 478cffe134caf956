/*
 * Condition node tagged as the AuraEntity "Aura Is Active" that implements IHasLinkedAuras through
 * a getter-only LinkedAuras evaluator.
 */
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Nodes.Decorators;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Aura Is Active")]
public sealed class AuraIsActiveNode : ConditionNode<AuraIsActiveNodeProperties>, IHasLinkedAuras
{
    public IAuraListStateEvaluator LinkedAuras { get; }
}
