/*
 * Action node named "Execute Aura" exposing a get-only linked-aura state evaluator.
 */
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Actions;

[AuraEntity(Name = "Execute Aura")]
public sealed class ExecuteAuraNode : ActionNode<ExecuteAuraNodeProperties>
{
    public IAuraListStateEvaluator LinkedAuras { get; }
}
