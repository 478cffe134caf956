/*
 * Action node tagged as the AuraEntity "Run Macro" that exposes its linked auras and a read-only
 * link to another behavior tree.
 */
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor;

namespace LorraLia.BehaviorTree.Nodes.Actions;

[AuraEntity(Name = "Run Macro")]
public sealed class ExecuteMacroNode : ActionNode<ExecuteMacroNodeProperties>, IHasLinkedAuras
{
    public IAuraListStateEvaluator LinkedAuras { get; }
    public IBehaviorTree LinkedBehaviorTree { get; }
}
