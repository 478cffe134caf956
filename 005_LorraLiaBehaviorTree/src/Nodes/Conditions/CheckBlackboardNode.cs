/*
 * Condition node tagged as the AuraEntity "Check Blackboard" whose one AuraProperty is a
 * getter-only IAuraScript, which can be assigned only at construction.
 */
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Repl;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Check Blackboard")]
public sealed partial class CheckBlackboardNode : ConditionNode<CheckBlackboardNodeProperties>
{
    [AuraProperty]
    public IAuraScript Script { get; }
}
