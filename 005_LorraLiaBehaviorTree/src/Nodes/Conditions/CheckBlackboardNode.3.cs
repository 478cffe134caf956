/*
 * Condition node named "Check Blackboard" exposing a get-only ReplScript<object> marked as an aura
 * property.
 */
using LorraLia.Repl;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Check Blackboard")]
public sealed class CheckBlackboardNode : ConditionNode<CheckBlackboardNodeProperties>
{
    [AuraProperty]
    public ReplScript<object> Script { get; }
}
